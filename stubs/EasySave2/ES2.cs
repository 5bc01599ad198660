// A small working replacement for Easy Save 2: files in the persistent folder (a path is a file name relative to
// Application.persistentDataPath unless it is absolute). Values are kept as plain text; strings only.
using System;
using System.IO;

public class ES2Settings
{
}

public static class ES2
{
	public static bool Exists(string path)
	{
		return File.Exists(FullPath(path));
	}

	public static bool Exists(string path, ES2Settings settings)
	{
		return Exists(path);
	}

	public static void Delete(string path)
	{
		string full = FullPath(path);
		if (File.Exists(full))
			File.Delete(full);
	}

	public static void Save<T>(T data, string path)
	{
		Save(data, path, null);
	}

	public static void Save<T>(T data, string path, ES2Settings settings)
	{
		string text = data as string;
		if (text == null && data != null)
			throw new NotSupportedException("ES2.Save: only strings are kept here, not " + typeof(T).Name);
		string full = FullPath(path);
		string dir = Path.GetDirectoryName(full);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		File.WriteAllText(full, text ?? string.Empty);
	}

	public static T Load<T>(string path)
	{
		return Load<T>(path, null);
	}

	public static T Load<T>(string path, ES2Settings settings)
	{
		if (typeof(T) != typeof(string))
			throw new NotSupportedException("ES2.Load: only strings are kept here, not " + typeof(T).Name);
		string full = FullPath(path);
		if (!File.Exists(full))
			throw new FileNotFoundException("ES2.Load: no file at " + path, full);
		return (T)(object)File.ReadAllText(full);
	}

	private static string FullPath(string path)
	{
		return Path.IsPathRooted(path) ? path : Path.Combine(UnityEngine.Application.persistentDataPath, path);
	}
}
