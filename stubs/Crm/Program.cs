// Stand-in for the outside CRM/POS system: prints what each TCP connection sends (the app's socket
// mode) and answers each HTTP GET (its REST mode) with 200, on 127.0.0.1 only.
using System.Net;
using System.Net.Sockets;
using System.Text;

var tcpPort = args.Length > 0 ? int.Parse(args[0]) : 7800;
var httpPort = args.Length > 1 ? int.Parse(args[1]) : 8080;

var tcp = new TcpListener(IPAddress.Loopback, tcpPort);
tcp.Start();
var http = new HttpListener();
http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
http.Start();
Console.WriteLine($"CRM listening: socket 127.0.0.1:{tcpPort}, HTTP http://127.0.0.1:{httpPort}/");

_ = Task.Run(async () =>
{
    while (true)
    {
        var client = await tcp.AcceptTcpClientAsync();
        _ = Task.Run(async () =>
        {
            using (client)
            {
                var received = await new StreamReader(client.GetStream(), Encoding.ASCII).ReadToEndAsync();
                Console.WriteLine($"socket {client.Client.RemoteEndPoint}: {received}");
            }
        });
    }
});

while (true)
{
    var context = await http.GetContextAsync();
    var query = Uri.UnescapeDataString(context.Request.Url!.Query.TrimStart('?'));
    var answer = Encoding.UTF8.GetBytes($"CRM received: {query}");
    Console.WriteLine($"HTTP GET {context.Request.Url.AbsolutePath}?{query} -> 200");
    context.Response.StatusCode = 200;
    await context.Response.OutputStream.WriteAsync(answer);
    context.Response.Close();
}
