// Stand-in for the SIMPLE ID web app that SimpleID posts to (not the real one): an HTTP server on 127.0.0.1
// that keeps each account it gets as a row of action, displayName, password, score and rank, and prints it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class SimpleIdWebApp
{
    private static readonly string[] columns = { "action", "displayName", "password", "score", "rank" };
    public readonly List<string[]> rows = new List<string[]>();
    public readonly string url;
    private readonly HttpListener listener = new HttpListener();

    public SimpleIdWebApp()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        url = $"http://127.0.0.1:{port}/exec";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            string answer;
            try
            {
                Dictionary<string, List<string>> body = JsonSerializer.Deserialize<Dictionary<string, List<string>>>(context.Request.InputStream);
                Dictionary<string, string> fields = body["keys"].Zip(body["values"]).ToDictionary(p => p.First, p => p.Second);
                string[] row = columns.Select(c => fields[c]).ToArray();
                lock (rows)
                {
                    rows.Add(row);
                }
                Console.WriteLine("SIMPLE ID web app, new row: " + string.Join(" | ", row));
                answer = $"{row[0]}: {row[1]}";
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                answer = "Cannot read the request: " + e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }
}
