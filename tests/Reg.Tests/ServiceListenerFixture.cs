/*
 * Gives the request tests a local HTTP service in place of the OAuth, licence and survey
 * endpoints. The constructor picks a free port, starts the listening loop on a background task and
 * writes the three endpoint URLs into HKLM. Tests set Status and Answer before a call and read the
 * Request properties after it. Dispose closes the listener, which ends the loop, and then deletes
 * the key.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using InProductRegistration;
using Microsoft.Win32;

namespace Reg.Tests
{
    /// <summary>
    /// A listener of the tests' own on 127.0.0.1, with the registration settings pointed at it: it records each request and
    /// answers it with Status and Answer. The settings are written once, under the version that GetQBVersion answers, and
    /// removed afterwards.
    /// </summary>
    public class ServiceListenerFixture : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string registryPath = @"SOFTWARE\Intuit\QuickBooksRegistration\" + RegisterProduct.GetQBVersion() + ".0";

        public ServiceListenerFixture()
        {
            // Binding a TcpListener to port 0 lets the system choose a free port. The listener is
            // stopped at once so HttpListener can take that number, and an HttpListener prefix
            // must end with a slash.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            string address = Address = "http://127.0.0.1:" + ((IPEndPoint)portFinder.LocalEndpoint).Port + "/";
            portFinder.Stop();
            listener.Prefixes.Add(address);
            listener.Start();
            Task.Run(() => Listen());

            // The three values send OAuth, authenticated and unauthenticated traffic to the
            // /oauth, /auth and /unauth paths that the request tests check.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryPath))
            {
                key.SetValue("IppOAuth", address + "oauth");
                key.SetValue("AuthRegEnv", address + "auth");
                key.SetValue("UnAuthRegEnv", address + "unauth");
            }
        }

        public string Address { get; private set; }
        public HttpStatusCode Status { get; set; }
        public string Answer { get; set; }
        public string RequestPath { get; set; }
        public string RequestBody { get; private set; }
        public System.Collections.Specialized.NameValueCollection RequestHeaders { get; private set; }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives, and it throws once Dispose closes
                    // the listener, which is how this loop ends.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The request is recorded before the response is written, so these values are set
                // by the time the caller receives its reply.
                RequestPath = context.Request.Url.AbsolutePath;
                RequestHeaders = context.Request.Headers;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    RequestBody = reader.ReadToEnd();
                }
                // The status code has to be set before anything is written to the output stream,
                // because writing sends the headers.
                context.Response.StatusCode = (int)Status;
                using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.Write(Answer);
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
            // Passing false means that a key which is already gone does not throw.
            Registry.LocalMachine.DeleteSubKeyTree(registryPath, false);
        }
    }
}
