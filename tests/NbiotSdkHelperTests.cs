/*
 * Checks that a renewal is refused both when the answer's Code differs from Define.Success_Code
 * and when the code matches but carries a Key the helper rejects. The test plays the licence
 * server with an HttpListener, reads the posted form body, writes the JSON answer and waits for
 * the handler's outcome.
 */
using SolriVo.Utils;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SolriVo.Tests
{
    /// <summary>
    /// Device registration against a listener of the test's own at Define's address, with a
    /// handler of its own, so FormMain's canRun stays as it is.
    /// </summary>
    public class NbiotSdkHelperTests
    {
        [Theory]
        [InlineData("{\"Code\":\"403\",\"Message\":\"refused\"}")]
        [InlineData("{\"Code\":\"" + Define.Success_Code + "\",\"Message\":\"ok\",\"Key\":\"not the key\"}")]
        public void RefusedRenewalStopsTheJobs(string answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(new Uri(Define.Nbiot_Server_Url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            try
            {
                // Accepting begins before StartRegisterDevice posts, so the post is picked up as
                // soon as it arrives.
                var posted = listener.GetContextAsync();
                var handled = new TaskCompletionSource<NbiotDeviceRegisterEventArgs>();
                var deviceId = new NbiotSdkHelper().StartRegisterDevice(e => handled.TrySetResult(e), "1");
                Assert.True(posted.Wait(10000));
                var context = posted.Result;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // The body is form-encoded with the returned device ID, model 1 and a data
                    // field whose value is not checked.
                    Assert.StartsWith("deviceid=" + deviceId + "&model=1&data=", reader.ReadToEnd());
                }
                var body = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                Assert.True(handled.Task.Wait(10000));
                Assert.False(handled.Task.Result.IsCanRun);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
