/*
 * Path helpers: take a file path's directory, and create a directory, skipping null or empty
 * names.
 */
using System.IO;

public static class WriteTempFileUtils
{
    public static string ExtractDirectory(string filePath)
    {
        return Path.GetDirectoryName(filePath);
    }

    public static void CreateDirectory(string directory)
    {
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }
}
