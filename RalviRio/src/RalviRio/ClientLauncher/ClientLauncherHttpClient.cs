/*
 * Sends form-encoded POST requests to the server's client-launcher endpoints with HttpWebRequest
 * and interprets the replies. Connect posts the thread cultures and the launcher version to
 * connect/ and expects a UTF-8 text reply that begins with '+' or '-'. Download posts a client ID
 * to download/ and turns a zip reply into a stream, or returns null when the server answers 404.
 * Every request runs in one connection group named by a fresh GUID, which Dispose closes. The
 * certificate callback is registered for each request and unregistered when that request ends.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Web;
using RalviRio.Core;

namespace RalviRio.ClientLauncher
{
    public class ClientLauncherHttpClient : ClientLauncherClient
    {
        string _baseUrl;
        string _connectionGroupName;
        RemoteCertificateValidationCallback _remoteCertificateValidationCallback;

        public ClientLauncherHttpClient(string serverName, RemoteCertificateValidationCallback remoteCertificateValidationCallback)
        {
            _baseUrl = $"{serverName.TrimEnd('/')}/client-launcher/";
            // A per-instance group name keeps this client's keep-alive connections apart from
            // other pooled connections, so Dispose can close just these.
            _connectionGroupName = Guid.NewGuid().ToString();
            _remoteCertificateValidationCallback = remoteCertificateValidationCallback;
        }

        public override void Dispose()
        {
            ServicePointManager.FindServicePoint(_baseUrl, null).CloseConnectionGroup(_connectionGroupName);
        }

        /// <summary>
        /// Builds the whole body in memory first so ContentLength is known. The callback gets the
        /// response stream only while it is open and must consume it before returning.
        /// </summary>
        private void InternalSend(string relativeUrl, NameValueCollection args, Action<string, long, Stream> callback)
        {
            using (var requestStream = new MSMemoryStream())
            using (var writer = new StreamWriter(requestStream, new UTF8Encoding(false)))
            {
                int keyIndex = 0;
                foreach (var key in args.AllKeys)
                {
                    // A '&' goes before every pair except the first, giving e.g. "a=1&b=2".
                    if (keyIndex++ != 0)
                        writer.Write('&');

                    writer.Write(HttpUtility.UrlEncode(key, Encoding.UTF8));
                    writer.Write('=');
                    // A null value is sent as an empty one, e.g. "key=".
                    writer.Write(HttpUtility.UrlEncode(args[key] ?? string.Empty, Encoding.UTF8));
                }
                // Flushing before Length is read makes ContentLength match the bytes actually
                // buffered.
                writer.Flush();

                // Send the request.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(_baseUrl + relativeUrl);
                // Registered before the try so the finally block always unregisters it, even if
                // request setup fails.
                ServerCertificateValidation.RegisterServerCertificateValidationCallback(httpWebRequest, _remoteCertificateValidationCallback);

                try
                {
                    // A null proxy makes the request go directly to the server, bypassing any
                    // system proxy.
                    httpWebRequest.Proxy = null;
                    httpWebRequest.Method = "POST";
                    httpWebRequest.KeepAlive = true;
                    httpWebRequest.ContentLength = requestStream.Length;
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    httpWebRequest.ConnectionGroupName = _connectionGroupName;
                    httpWebRequest.UseDefaultCredentials = false;

                    using (var dataStream = httpWebRequest.GetRequestStream())
                    {
                        // Writing left the memory stream at its end, so it is rewound before being
                        // copied out.
                        requestStream.Seek(0, SeekOrigin.Begin);
                        StreamUtilities.CopyToEnd(requestStream, dataStream);
                    }

                    using (var webResponse = httpWebRequest.GetResponse())
                    using (var responseStream = webResponse.GetResponseStream())
                    {
                        callback(webResponse.ContentType, webResponse.ContentLength, responseStream);
                    }
                }
                finally
                {
                    ServerCertificateValidation.UnregisterServerCertificateValidationCallback(httpWebRequest);

                    // This runs in finally, so a recorded certificate validation exception
                    // replaces any exception already in flight, such as the WebException from a
                    // rejected certificate.
                    if (CertificateValidator.LastCaughtCertificateValidationException != null)
                        throw CertificateValidator.LastCaughtCertificateValidationException;
                }
            }
        }

        public override string Connect()
        {
            // Assemble the request.
            var args = new NameValueCollection
            {
                { "clientCulture", Thread.CurrentThread.CurrentCulture.Name },
                { "clientUICulture", Thread.CurrentThread.CurrentUICulture.Name },
                { "launcherVersion", MSEnv.AppVersion }
            };

            // Set only inside the callback. InternalSend either runs the callback or throws, so
            // null is never returned silently.
            string result = null;
            InternalSend("connect/", args, (contentType, contentLength, stream) =>
            {
                // Process the response.
                if (contentType != "text/plain; charset=utf-8")
                    throw new Exception("Unexpected content type.");

                string content = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                if (content.Length == 0)
                    throw new Exception("Unexpected content length.");

                // "+X" returns X. "-X" throws with message X. Anything else, including a reply
                // with only whitespace before the sign, is rejected.
                if (content[0] == '+')
                {
                    result = content.Substring(1);
                }
                else if (content[0] == '-')
                {
                    throw new Exception(content.Substring(1));
                }
                else
                {
                    throw new Exception("Unexpected response content.");
                }
            });
            return result;
        }

        /// <summary>
        /// Returns null only for an HTTP 404. Every other failure propagates.
        /// </summary>
        public override Stream Download(string clientUniqueID, Action<long, long> progressCallback)
        {
            try
            {
                // Assemble the request.
                var args = new NameValueCollection
                {
                    { "clientUniqueID", clientUniqueID }
                };

                Stream result = null;
                try
                {
                    InternalSend("download/", args, (contentType, contentLength, stream) =>
                    {
                        // Process the response.
                        if (contentType != "application/zip")
                            throw new Exception("Unexpected content type.");

                        // The result is captured here because the response stream is closed once
                        // the callback returns.
                        result = InternalDownload(stream, contentLength, progressCallback);
                    });
                    return result;
                }
                catch
                {
                    // If anything throws after the callback has produced a stream, such as a
                    // certificate exception rethrown in InternalSend's finally, that stream is
                    // disposed before rethrowing.
                    DisposeHelper.DisposeAndNull(ref result);
                    throw;
                }
            }
            catch (WebException ex)
            {
                var hr = ex.Response as HttpWebResponse;
                // A WebException without a response, such as a connection failure, is rethrown
                // unchanged.
                if (hr != null)
                {
                    if (hr.StatusCode == HttpStatusCode.NotFound)
                    {
                        // The client not available.
                        return null;
                    }
                }
                throw;
            }
        }
    }
}
