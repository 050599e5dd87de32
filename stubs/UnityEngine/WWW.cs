// Stand-in for Unity's WWW and WWWForm: a real HTTP POST of the form
// (application/x-www-form-urlencoded) that runs in the background from the moment it is made.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    /// <summary>
    /// Keeps only string fields in this stub, while Unity's WWWForm can also add binary data and
    /// has headers.
    /// </summary>
    public class WWWForm {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;

        public bool isDone { get { return done; } }
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url, WWWForm form) {
            Task.Run(async () => {
                try {
                    HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                } catch (Exception e) {
                    error = e.Message;
                }
                done = true;
            });
        }
    }
}
