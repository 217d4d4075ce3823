// Stand-in for the NativeShare plugin (yasirkula; the device's share sheet is not available here): it logs each share.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	private readonly List<string> m_files = new List<string>();
	private string m_subject = string.Empty;
	private string m_text = string.Empty;

	public NativeShare AddFile(string filePath, string mime = null)
	{
		m_files.Add(filePath);
		return this;
	}

	public NativeShare SetSubject(string subject)
	{
		m_subject = subject;
		return this;
	}

	public NativeShare SetText(string text)
	{
		m_text = text;
		return this;
	}

	public void Share()
	{
		Debug.Log("NativeShare: " + m_subject + "|" + m_text + "|" + string.Join(",", m_files));
	}
}
