// Stand-in for the Unity engine: blocking HTTP (WWW, WWWForm) and JsonUtility.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder body = new StringBuilder();
		private readonly Dictionary<string, string> formHeaders = new Dictionary<string, string>
		{
			{ "Content-Type", "application/x-www-form-urlencoded" },
		};

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0)
				body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName ?? "")).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
		public Dictionary<string, string> headers { get { return formHeaders; } }
	}

	/// <summary>An HTTP request that completes inside its constructor.</summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public float uploadProgress { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) { Send(HttpMethod.Get, url, null, null); }
		public WWW(string url, WWWForm form) { Send(HttpMethod.Post, url, form.data, form.headers); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Send(HttpMethod.Post, url, postData, headers); }

		private void Send(HttpMethod method, string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(method, url))
				{
					if (method == HttpMethod.Post)
						request.Content = new ByteArrayContent(postData ?? new byte[0]);
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
								request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
							else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
					{
						bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult() ?? new byte[0];
						if (!response.IsSuccessStatusCode)
							error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				bytes = new byte[0];
				error = e.Message;
			}
			isDone = true;
			progress = 1f;
			uploadProgress = 1f;
		}

		/// <summary>
		/// Does nothing here, while Unity's Dispose aborts the request and releases it.
		/// </summary>
		public void Dispose() { }
	}

	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = false,
			NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
		};

		/// <summary>
		/// Both directions go through System.Text.Json, which also maps public properties; Unity's
		/// JsonUtility maps only serializable fields.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }

		public static string ToJson(object obj)
		{
			return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
		}
	}
}
