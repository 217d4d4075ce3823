// Stand-in for the NativeShare plugin (yasirkula; the device's share sheet is not available here): it records and logs each share.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	// Every share handed to the share sheet, in order, e.g. "subject|text|file1,file2".
	public static readonly List<string> Shared = new List<string>();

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
		string share = m_subject + "|" + m_text + "|" + string.Join(",", m_files);
		Shared.Add(share);
		Debug.Log("NativeShare: " + share);
	}
}
