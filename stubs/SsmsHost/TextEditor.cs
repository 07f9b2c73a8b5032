// Part of the SSMS stand-in: the query editor's text and the EnvDTE text objects over it
// (TextSelection, VirtualPoint, EditPoint, TextDocumentKeyPressEvents). As in Visual Studio, an
// offset is 1-based and a line break counts as one character; points follow inserts and deletes
// (the caret moves on past text inserted where it stands, other edit points stay before it, and
// the point that inserts ends after its text).
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;

namespace SsmsHost
{
    public class TextEditor
    {
        private readonly List<TextPointer> _points = new List<TextPointer>();
        private _dispTextDocumentKeyPressEvents_BeforeKeyPressEventHandler _beforeKeyPress;

        public TextEditor()
        {
            Anchor = new TextPointer(this, 0, true);
            Active = new TextPointer(this, 0, true);
            Selection = ComObject.Wrap<TextSelection>(new TextSelectionObject(this));
        }

        public string Text { get; private set; } = string.Empty;

        public TextPointer Anchor { get; }

        public TextPointer Active { get; }

        public TextSelection Selection { get; }

        public string SelectedText => Text.Substring(Math.Min(Anchor.Offset, Active.Offset), Math.Abs(Anchor.Offset - Active.Offset));

        public event Action Changed;

        public event _dispTextDocumentKeyPressEvents_BeforeKeyPressEventHandler BeforeKeyPress
        {
            add => _beforeKeyPress += value;
            remove => _beforeKeyPress -= value;
        }

        /// <summary>
        /// A typed key: the package's BeforeKeyPress handlers see it first, and a cancelled key is
        /// not inserted. Backspace deletes, Enter inserts a line break.
        /// </summary>
        public void KeyPress(char key)
        {
            var args = new object[] { key.ToString(), Selection, false, false };
            _beforeKeyPress?.DynamicInvoke(args);
            if ((bool)args[3])
                return;

            int start = Math.Min(Anchor.Offset, Active.Offset), end = Math.Max(Anchor.Offset, Active.Offset);
            if (key == '\b' && start == end && start > 0)
                start--;
            Delete(start, end);
            if (key != '\b')
                Insert(start, key == '\r' ? Environment.NewLine : key.ToString(), null);
        }

        public void MoveCaret(int anchor, int active)
        {
            Anchor.Offset = Clamp(anchor);
            Active.Offset = Clamp(active);
            Changed?.Invoke();
        }

        public void Clear()
        {
            Delete(0, Text.Length);
        }

        internal TextPointer Track(TextPointer point)
        {
            _points.RemoveAll(x => x.Released);
            _points.Add(point);
            return point;
        }

        internal int Clamp(int offset) => Math.Max(0, Math.Min(Text.Length, offset));

        internal void Insert(int position, string text, TextPointer inserter)
        {
            Text = Text.Insert(position, text);
            foreach (var point in Points())
            {
                if (point.Offset > position || (point.Offset == position && (point.IsCaret || point == inserter)))
                    point.Offset += text.Length;
            }
            Changed?.Invoke();
        }

        internal void Delete(int start, int end)
        {
            if (end <= start)
                return;
            Text = Text.Remove(start, end - start);
            foreach (var point in Points())
            {
                point.Offset = point.Offset >= end ? point.Offset - (end - start) : Math.Min(point.Offset, start);
            }
            Changed?.Invoke();
        }

        private IEnumerable<TextPointer> Points()
        {
            yield return Anchor;
            yield return Active;
            foreach (var point in _points)
                yield return point;
        }
    }

    /// <summary>
    /// A position in the editor: the caret's anchor and active points, and edit points.
    /// </summary>
    public class TextPointer
    {
        private readonly TextEditor _editor;
        private readonly WeakReference _owner = new WeakReference(null);

        internal TextPointer(TextEditor editor, int offset, bool isCaret)
        {
            _editor = editor;
            Offset = offset;
            IsCaret = isCaret;
        }

        internal int Offset { get; set; }

        internal bool IsCaret { get; }

        internal bool Released => !IsCaret && _owner.Target == null;

        public int AbsoluteCharOffset => Offset + 1;

        public EditPoint CreateEditPoint()
        {
            var point = _editor.Track(new TextPointer(_editor, Offset, false));
            var editPoint = ComObject.Wrap<EditPoint>(point);
            point._owner.Target = editPoint;
            return editPoint;
        }

        public void CharLeft(int Count)
        {
            Offset = Math.Max(0, Offset - Count);
        }

        /// <summary>
        /// To the start of the word before the point: spaces are skipped, then a run of word
        /// characters (letters, digits, '_') or of other characters.
        /// </summary>
        public void WordLeft(int Count)
        {
            var text = _editor.Text;
            for (var i = 0; i < Count; i++)
            {
                while (Offset > 0 && char.IsWhiteSpace(text[Offset - 1]))
                    Offset--;
                if (Offset == 0)
                    return;
                var isWord = IsWordChar(text[Offset - 1]);
                while (Offset > 0 && !char.IsWhiteSpace(text[Offset - 1]) && IsWordChar(text[Offset - 1]) == isWord)
                    Offset--;
            }
        }

        public void StartOfDocument()
        {
            Offset = 0;
        }

        public string GetText(object PointOrCount)
        {
            var (start, end) = Range(PointOrCount);
            return _editor.Text.Substring(start, end - start);
        }

        public void Delete(object PointOrCount)
        {
            var (start, end) = Range(PointOrCount);
            _editor.Delete(start, end);
        }

        public void Insert(string Text)
        {
            _editor.Insert(Offset, Text, this);
        }

        private (int, int) Range(object pointOrCount)
        {
            var other = pointOrCount is TextPointer point ? point.Offset : _editor.Clamp(Offset + Convert.ToInt32(pointOrCount));
            return (Math.Min(Offset, other), Math.Max(Offset, other));
        }

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';
    }

    public class TextSelectionObject
    {
        private readonly TextEditor _editor;

        public TextSelectionObject(TextEditor editor)
        {
            _editor = editor;
        }

        public VirtualPoint ActivePoint => ComObject.Wrap<VirtualPoint>(_editor.Active);

        public VirtualPoint AnchorPoint => ComObject.Wrap<VirtualPoint>(_editor.Anchor);

        public string Text => _editor.SelectedText;

        public void MoveToAbsoluteOffset(int Offset, bool Extend)
        {
            _editor.MoveCaret(Extend ? _editor.Anchor.Offset : Offset - 1, Offset - 1);
        }
    }
}
