using System.IO;

/// <summary>
/// Reads and writes the game's local data files. The game keeps these files hidden; here no cipher and no decoder is
/// written (DESIGN.md section 5): Write stores the text as it is and Read returns it as it is. A path without an
/// extension gets the data files' extension (SKConstants.FILE_FORMAT_YESGNO_ME), as the unzipped game info is written
/// by name only and then looked up with it.
/// </summary>
public static class FileEncryptor
{
	public static void Write(string path, string text)
	{
		path = DataFilePath(path);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	public static string Read(string path)
	{
		return File.ReadAllText(DataFilePath(path));
	}

	static string DataFilePath(string path)
	{
		return Path.HasExtension(path) ? path : path + SKConstants.FILE_FORMAT_YESGNO_ME;
	}
}
