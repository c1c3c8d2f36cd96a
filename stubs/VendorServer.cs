// Stand-in for the vendor's server, which can't be had: an HTTP server on a loopback port that answers
// the two web methods the app calls, as an ASMX web method answers a GET. The app names the vendor's
// host, so its caller points the proxy setting at this server; the prefix takes any host name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    public class VendorServer
    {
        class Account
        {
            public string CoName, UserName, PassMD5;
            public bool Paid;
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Account> accounts = new List<Account>();

        public int Port { get; }

        public string Version { get; set; } = "V2.0";

        public VendorServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://+:" + Port + "/");
        }

        // Every account starts unpaid.
        public void AddAccount(string coName, string userName, string password)
        {
            using (var md5 = MD5.Create())
            {
                string hash = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
                accounts.Add(new Account { CoName = coName, UserName = userName, PassMD5 = hash });
            }
        }

        public void MarkPaid(string coName, string userName) =>
            accounts.First(a => a.CoName == coName && a.UserName == userName).Paid = true;

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                string text = Answer(context.Request);
                if (text == null)
                    context.Response.StatusCode = 404;
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<string xmlns=\"http://tempuri.org/\">" + WebUtility.HtmlEncode(text) + "</string>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        string Answer(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath.ToLowerInvariant())
            {
                case "/api.asmx/appversion":
                    return Version;
                case "/api.asmx/getlogin":
                    var company = accounts.Where(a => a.CoName == request.QueryString["CoName"]).ToList();
                    var user = company.FirstOrDefault(a => a.UserName == request.QueryString["UserName"]);
                    if (company.Count == 0)
                        return "单位名称不存在";
                    if (user == null)
                        return "用户名错误";
                    if (user.PassMD5 != request.QueryString["UserPass"])
                        return "密码错误";
                    return user.Paid ? "登录成功" : "系统已到期";
                default:
                    return null;
            }
        }
    }
}
