// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (engine not available here): GET over HttpClient, file:// from disk, done on a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// Unity's enum also has DataProcessingError, which this stub never sets.
		/// </summary>
		public enum Result
		{
			InProgress,
			Success,
			ConnectionError,
			ProtocolError
		}

		private sealed class Response
		{
			internal byte[] m_data;
			internal Result m_result;
		}

		private static readonly HttpClient s_client = new HttpClient();
		private static readonly List<UnityWebRequest> s_pending = new List<UnityWebRequest>();

		private readonly string m_url;
		private CancellationTokenSource m_cancel;
		private Task<Response> m_task;
		private UnityWebRequestAsyncOperation m_operation;

		private UnityWebRequest(string url)
		{
			m_url = url;
			downloadHandler = new DownloadHandler();
			result = Result.InProgress;
		}

		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url);
		}

		public Result result { get; private set; }
		public DownloadHandler downloadHandler { get; private set; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
			}
			m_operation = new UnityWebRequestAsyncOperation();
			m_cancel = new CancellationTokenSource();
			CancellationToken token = m_cancel.Token;
			string url = m_url;
			// A file is read now (it is there at the next frame, whatever the frame rate); http(s) off the frame thread.
			m_task = IsFileUrl(url) ? Task.FromResult(ReadFile(new Uri(url).LocalPath)) : Task.Run(() => Fetch(url, token));
			s_pending.Add(this);
			return m_operation;
		}

		public void Abort()
		{
			if (m_task == null || m_operation.m_isDone)
			{
				return;
			}
			m_cancel.Cancel();
			Complete(new Response { m_result = Result.ConnectionError });
		}

		public void Dispose()
		{
			if (m_task != null && !m_operation.m_isDone)
			{
				m_cancel.Cancel();
				s_pending.Remove(this);
			}
		}

		// Each frame: the requests whose fetch has finished are done now.
		internal static void Poll()
		{
			if (s_pending.Count == 0)
			{
				return;
			}
			foreach (UnityWebRequest request in s_pending.ToArray())
			{
				if (request.m_task.IsCompleted)
				{
					request.Complete(request.m_task.IsCompletedSuccessfully
						? request.m_task.Result
						: new Response { m_result = Result.ConnectionError });
				}
			}
		}

		private void Complete(Response response)
		{
			s_pending.Remove(this);
			result = response.m_result;
			if (response.m_data != null)
			{
				downloadHandler.m_data = response.m_data;
			}
			m_operation.m_isDone = true;
		}

		private static bool IsFileUrl(string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile;
		}

		private static Response ReadFile(string path)
		{
			if (!File.Exists(path))
			{
				return new Response { m_result = Result.ConnectionError };
			}
			return new Response { m_data = File.ReadAllBytes(path), m_result = Result.Success };
		}

		private static async Task<Response> Fetch(string url, CancellationToken token)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
			{
				return new Response { m_result = Result.ConnectionError };
			}
			try
			{
				using (HttpResponseMessage message = await s_client.GetAsync(uri, token))
				{
					byte[] data = await message.Content.ReadAsByteArrayAsync(token);
					return new Response { m_data = data, m_result = (int)message.StatusCode >= 400 ? Result.ProtocolError : Result.Success };
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
			{
				return new Response { m_result = Result.ConnectionError };
			}
		}
	}
}
