// Stand-in for the game's web servers (ads settings, promo, server check, screenshot upload): GET answers
// the file of the data folder at the URL's path, whatever the host; POST stores the uploaded file in that
// folder and answers its name. The game reaches it through the http_proxy setting.
// Usage: Server [port] [folder]   (default 8080 and the data folder beside the program)
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

public static class Server
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
        Start(port, folder);
        Console.WriteLine("Serving " + folder + " on http://*:" + port + "/");
        Task.Delay(-1).Wait();
    }

    public static HttpListener Start(int port, string folder)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                try
                {
                    await Answer(context, folder);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                context.Response.Close();
            }
        });
        return listener;
    }

    static async Task Answer(HttpListenerContext context, string folder)
    {
        HttpListenerRequest request = context.Request;
        byte[] answer;
        if (request.HttpMethod == "POST")
        {
            string boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
            MultipartReader reader = new MultipartReader(boundary, request.InputStream);
            string name = null;
            MultipartSection section;
            while ((section = await reader.ReadNextSectionAsync()) != null)
            {
                if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out ContentDispositionHeaderValue disposition) || !disposition.FileName.HasValue) continue;
                name = Path.GetFileName(HeaderUtilities.RemoveQuotes(disposition.FileName).Value);
                using FileStream file = File.Create(Path.Combine(folder, name));
                await section.Body.CopyToAsync(file);
            }
            answer = System.Text.Encoding.UTF8.GetBytes(name ?? "");
            context.Response.StatusCode = name == null ? 400 : 200;
        }
        else
        {
            string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
            if (!path.StartsWith(Path.GetFullPath(folder)) || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            answer = await File.ReadAllBytesAsync(path);
        }
        await context.Response.OutputStream.WriteAsync(answer);
    }
}
