// Plain stand-in for the Unity engine: WWW is a real HTTP request (form POST, or GET without a form); Ping is plain.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder data = new StringBuilder();
        public void AddField(string name, string value) { data.Append(data.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(value ?? "")); }
        public void AddField(string name, int value) { AddField(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        internal string Encode() { return data.ToString(); }
    }

    // The request starts at construction; from the frame after it was made, isDone (and text, error) wait for the answer, so runs repeat.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        readonly int frame = Time.frameCount;
        byte[] body = new byte[0];
        string err;

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                {
                    req.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(form.Encode()));
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                task = Send(req);
            }
            catch (Exception e) { err = e.Message; task = Task.CompletedTask; }
        }
        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage r = await client.SendAsync(req).ConfigureAwait(false))
                {
                    body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { err = "Couldn't connect to host: " + e.Message; }
        }
        void Wait() { if (!task.IsCompleted) task.Wait(TimeSpan.FromSeconds(30)); }
        public bool isDone
        {
            get
            {
                // Unlike Unity, where isDone only polls, from the frame after construction this
                // getter blocks for up to 30 seconds while it waits for the response.
                if (!task.IsCompleted && Time.frameCount != frame) Wait();
                return task.IsCompleted;
            }
        }
        public string error { get { Wait(); return task.IsCompleted ? err : "timeout"; } }
        public string text { get { Wait(); return new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF'); } }
        public void Dispose() { }
    }

    // Plain: done from the next frame, with a small round-trip time.
    public sealed class Ping
    {
        readonly int frame = Time.frameCount;
        /// <summary>
        /// The address is ignored and nothing is sent, unlike Unity's Ping; once done, time reads a
        /// fixed 1 ms.
        /// </summary>
        public Ping(string address) { }
        public bool isDone { get { return Time.frameCount > frame; } }
        public int time { get { return isDone ? 1 : -1; } }
    }
}
