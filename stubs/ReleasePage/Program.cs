// Stand-in for the release page that Check For Update reads: HTTP on 127.0.0.1 (port from the
// first argument, default 14380) serving /releases/ with one link per installer file in the folder
// given as the second argument (default: releases/ beside this program's sources), and the files.
using System.Net;

var port = args.Length > 0 ? int.Parse(args[0]) : 14380;
var folder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "../../../releases"));
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/releases/");
listener.Start();
Console.WriteLine($"ReleasePage stand-in listening on http://127.0.0.1:{port}/releases/ for {folder}");

while (true)
{
    var context = listener.GetContext();
    var fileName = Path.GetFileName(context.Request.Url!.AbsolutePath);
    var filePath = Path.Combine(folder, fileName);
    byte[] body;
    if (fileName.Length == 0 && Directory.Exists(folder))
    {
        var links = Directory.GetFiles(folder, "NetFORUM_Buddy_Installer_*.exe").Select(Path.GetFileName).OrderBy(x => x)
            .Select(x => $"<li><a href=\"/releases/{x}\">{x}</a></li>");
        body = System.Text.Encoding.UTF8.GetBytes("<html><body><h1>Releases</h1><ul>" + string.Join("", links) + "</ul></body></html>");
        context.Response.ContentType = "text/html";
    }
    else if (File.Exists(filePath))
    {
        body = File.ReadAllBytes(filePath);
        context.Response.ContentType = "application/octet-stream";
    }
    else
    {
        body = [];
        context.Response.StatusCode = 404;
    }
    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Response.StatusCode}");
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}
