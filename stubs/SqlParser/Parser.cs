// Stand-in for Microsoft.SqlServer.Management.SqlParser (SSMS's T-SQL parser, not served on NuGet).
// Parse hands the text to ScriptDom: the script's children are its batches, a batch's children its
// statements, each with its tokens. Like the original it does not fail on text that does not parse:
// then the whole text is one batch holding one statement of all its tokens.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.Management.SqlParser.SqlCodeDom;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Microsoft.SqlServer.Management.SqlParser.Parser
{
    public static class Parser
    {
        public static ParseResult Parse(string sql)
        {
            var parser = new TSql160Parser(true);
            var fragment = (TSqlScript)parser.Parse(new StringReader(sql ?? string.Empty), out IList<ParseError> errors);

            if (errors.Count == 0)
            {
                return new ParseResult(new SqlScript(fragment.Batches.Select(batch =>
                    new SqlCodeObject(batch.Statements.Select(statement => new SqlCodeObject(Tokens(statement))), Tokens(batch)))));
            }

            var tokens = parser.GetTokenStream(new StringReader(sql ?? string.Empty), out errors).Select(token => new Token(token));
            return new ParseResult(new SqlScript(new[] { new SqlCodeObject(new[] { new SqlCodeObject(tokens) }, tokens) }));
        }

        private static IEnumerable<Token> Tokens(TSqlFragment fragment)
        {
            for (var index = fragment.FirstTokenIndex; index <= fragment.LastTokenIndex && index >= 0; index++)
                yield return new Token(fragment.ScriptTokenStream[index]);
        }
    }

    public class ParseResult
    {
        public ParseResult(SqlScript script)
        {
            Script = script;
        }

        public SqlScript Script { get; }
    }

    public class Token
    {
        internal Token(TSqlParserToken token)
        {
            Text = token.Text;
            // Identifiers carry the parser's TOKEN_ID type name; other kinds keep ScriptDom's name.
            Type = token.TokenType == TSqlTokenType.Identifier || token.TokenType == TSqlTokenType.QuotedIdentifier ? "TOKEN_ID" : token.TokenType.ToString();
        }

        public string Type { get; }

        public string Text { get; }
    }
}

namespace Microsoft.SqlServer.Management.SqlParser.SqlCodeDom
{
    using Microsoft.SqlServer.Management.SqlParser.Parser;

    public class SqlCodeObject
    {
        public SqlCodeObject(IEnumerable<SqlCodeObject> children, IEnumerable<Token> tokens)
        {
            Children = children.ToList();
            Tokens = tokens.ToList();
        }

        public SqlCodeObject(IEnumerable<Token> tokens) : this(Enumerable.Empty<SqlCodeObject>(), tokens)
        {
        }

        public IEnumerable<SqlCodeObject> Children { get; }

        public IEnumerable<Token> Tokens { get; }
    }

    public class SqlScript : SqlCodeObject
    {
        public SqlScript(IEnumerable<SqlCodeObject> batches) : base(batches, Enumerable.Empty<Token>())
        {
        }
    }
}
