// Stand-in for UnityEngine.WWW: a real HTTP GET in the background; the frame loop waits for the
// reply before its next frame, so a run gives the same result every time.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private byte[] _bytes;

        public WWW(string url)
        {
            Engine.RequestStarted();
            Task.Run(async () =>
            {
                try
                {
                    var response = await Client.GetAsync(url);
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                finally
                {
                    isDone = true;
                    Engine.RequestEnded();
                }
            });
        }

        public bool isDone { get; private set; }

        public string error { get; private set; }

        public string text => _bytes == null ? "" : System.Text.Encoding.UTF8.GetString(_bytes);

        public Texture2D texture => new Texture2D { Data = _bytes, width = 1, height = 1 };
    }
}
