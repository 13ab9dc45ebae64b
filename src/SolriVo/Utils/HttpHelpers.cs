/*
 * Sends one HTTP request per call and reports its outcome through a callback on a pool thread.
 * AsyncGetHtml builds the request from HttpItems, writes any body at once, starts BeginGetResponse
 * and registers a one-shot wait on its handle. TimeoutCallback aborts the request if item.Timeout
 * passes first, which makes EndGetResponse throw inside ResponseCallback. Each request carries its
 * own RequestState, holding the request, the items, the callback and the result handed back.
 */
using HttpState;
using SolriVo.Model;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SolriVo.Utils
{
    public class HttpHelpers
    {
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(HttpHelpers));

        /// <summary>
        /// Sends the request without waiting for the answer; the callback gets the result when it
        /// comes. When none comes within item.Timeout, or the server answers with an error, the
        /// result's StatusCode is not OK.
        /// </summary>
        public void AsyncGetHtml(HttpItems item, Action<HttpResults> callback)
        {
            RequestState state = new RequestState();
            state.RequestItems = item;
            state.ResultCallback = callback;
            try
            {
                state.Request = (HttpWebRequest)WebRequest.Create(item.URL);
                state.Request.Method = item.Method;
                state.Request.ContentType = item.ContentType;
                state.Request.Timeout = item.Timeout;
                state.Request.CookieContainer = item.Container;
                if (item.Postdata != null)
                {
                    // ContentLength must be set before the request stream is opened; the body is
                    // written synchronously on the caller's thread.
                    byte[] body = Encoding.UTF8.GetBytes(item.Postdata);
                    state.Request.ContentLength = body.Length;
                    using (Stream stream = state.Request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                IAsyncResult asyncResult = state.Request.BeginGetResponse(ResponseCallback, state);
                // Request.Timeout does not apply to BeginGetResponse, so this wait enforces
                // item.Timeout; passing true for executeOnlyOnce makes the wait fire a single
                // time.
                ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, TimeoutCallback, state, item.Timeout, true);
            }
            catch (Exception ex)
            {
                Log.Debug("request failed: " + item.URL + " " + ex.Message);
                // Failures before the request starts, such as a bad URL or a failed body write,
                // still reach the callback with the result left unfilled.
                callback(state.Result);
            }
        }

        private static void TimeoutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                ((RequestState)state).Request.Abort();
            }
        }

        private static void ResponseCallback(IAsyncResult asyncResult)
        {
            RequestState state = (RequestState)asyncResult.AsyncState;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(asyncResult))
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    state.Result.Content = reader.ReadToEnd();
                    state.Result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("no answer from " + state.RequestItems.URL + " " + ex.Message);
            }
            // Runs after both success and failure, so each started request reaches the callback.
            state.ResultCallback(state.Result);
        }
    }
}
