using System.IO;
using System.IO.Compression;

/// <summary>
/// Zip archives of the session upload and the game info download.
/// </summary>
public static class ZipUtil
{
	/// <summary>
	/// A new archive holding the files by name (any archive already at zipPath is replaced).
	/// </summary>
	public static void Zip(string zipPath, string[] files)
	{
		File.Delete(zipPath);
		using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
		{
			foreach (string file in files)
			{
				archive.CreateEntryFromFile(file, Path.GetFileName(file));
			}
		}
	}

	/// <summary>
	/// Extracts every entry into outDir, replacing files already there.
	/// </summary>
	public static void Unzip(string zipPath, string outDir)
	{
		ZipFile.ExtractToDirectory(zipPath, outDir, true);
	}
}
