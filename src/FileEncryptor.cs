using System.IO;

/// <summary>
/// Reads and writes the game's local data files. The game keeps these files hidden; here no cipher and no decoder is
/// written (DESIGN.md section 5): Write stores the text as it is and Read returns it as it is.
/// </summary>
public static class FileEncryptor
{
	public static void Write(string path, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	public static string Read(string path)
	{
		return File.ReadAllText(path);
	}
}
