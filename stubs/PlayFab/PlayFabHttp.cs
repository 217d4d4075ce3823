// Stand-in for the PlayFab SDK's PlayFabHttp (its hidden per-frame object that delivers the server's answers).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PlayFab.Internal
{
	public class PlayFabHttp : MonoBehaviour
	{
		private static PlayFabHttp s_instance;
		private static List<Action> s_sent = new List<Action>();
		private static Queue<Action> s_arrived = new Queue<Action>();

		public static void SimplePutCall(string fullUrl, byte[] payload, Action successCallback, Action<string> errorCallback)
		{
			Send(() =>
			{
				if (!PlayFabStandIn.Reachable)
				{
					errorCallback?.Invoke(PlayFabServer.k_unreachableMessage);
					return;
				}
				Uri uri;
				if (!Uri.TryCreate(fullUrl, UriKind.Absolute, out uri) || !uri.IsFile)
				{
					errorCallback?.Invoke("Cannot PUT to " + fullUrl);
					return;
				}
				try
				{
					File.WriteAllBytes(uri.LocalPath, payload);
				}
				catch (IOException e)
				{
					errorCallback?.Invoke(e.Message);
					return;
				}
				catch (UnauthorizedAccessException e)
				{
					errorCallback?.Invoke(e.Message);
					return;
				}
				successCallback?.Invoke();
			});
		}

		// An API call: the server handles the request and its answer reaches the caller on a later frame.
		internal static void MakeApiCall<TResult>(bool needsLogin, Func<TResult> handleRequest, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(() =>
			{
				TResult result;
				try
				{
					result = PlayFabServer.Handle(needsLogin, handleRequest);
				}
				catch (PlayFabServer.Failure failure)
				{
					errorCallback?.Invoke(failure.m_error);
					return;
				}
				resultCallback?.Invoke(result);
			});
		}

		private static void Send(Action exchange)
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("PlayFabHttp");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_instance = go.AddComponent<PlayFabHttp>();
			}
			s_sent.Add(exchange);
		}

		// What was sent before the previous frame's update is answered now, so an answer never comes in the frame of its call.
		private void Update()
		{
			while (s_arrived.Count > 0)
			{
				s_arrived.Dequeue()();
			}
			foreach (Action exchange in s_sent)
			{
				s_arrived.Enqueue(exchange);
			}
			s_sent.Clear();
		}
	}
}
