// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over one HttpClient (file:// URLs read the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		static readonly TimeSpan limit = TimeSpan.FromSeconds(20);
		readonly Task task;
		readonly object gate = new object();
		volatile bool finished;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			if (url.StartsWith("file://"))
			{
				try { Finish(File.ReadAllBytes(url.Substring("file://".Length)), null); }
				catch (Exception e) { Finish(null, e.Message); }
				task = Task.CompletedTask;
				return;
			}
			task = Request(url, form);
		}

		async Task Request(string url, WWWForm form)
		{
			try
			{
				using var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				var body = await response.Content.ReadAsByteArrayAsync();
				Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (TaskCanceledException) { Finish(null, "timeout"); }
			catch (Exception e) { Finish(null, e.InnerException?.Message ?? e.Message); }
		}

		void Finish(byte[] body, string error)
		{
			lock (gate)
			{
				if (finished) return;
				data = body ?? new byte[0];
				err = error;
				finished = true;
			}
		}

		// A coroutine waiting on an unfinished request holds the frame until it ends (20 s at most).
		internal void Wait()
		{
			if (!finished && !task.Wait(limit)) Finish(null, "timeout");
		}

		public bool isDone => finished;
		// Lets the response bytes go, as Unity releases the request's native buffers.
		public void Dispose() { lock (gate) data = new byte[0]; }
		public string error { get { lock (gate) return err; } }
		public byte[] bytes { get { lock (gate) return data; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		// A new texture each time, decoded from the bytes (bottom row first).
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
	}
}
