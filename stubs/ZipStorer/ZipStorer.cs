// Stand-in for the ZipStorer library (a small zip reader and writer, not served here): only what
// the app calls to unpack a downloaded zip (Open for reading, ReadCentralDir, ExtractFile, Close),
// handing on to System.IO.Compression.ZipArchive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

public class ZipStorer : IDisposable
{
    /// <summary>
    /// One file of the archive, as listed by ReadCentralDir.
    /// </summary>
    public class ZipFileEntry
    {
        public string FilenameInZip;
        public long FileSize;
        public DateTime ModifyTime;
    }

    readonly ZipArchive _archive;

    ZipStorer(ZipArchive archive)
    {
        _archive = archive;
    }

    public static ZipStorer Open(string filename, FileAccess access)
    {
        return new ZipStorer(ZipFile.Open(filename, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update));
    }

    public List<ZipFileEntry> ReadCentralDir()
    {
        var files = new List<ZipFileEntry>();
        foreach (ZipArchiveEntry entry in _archive.Entries)
        {
            files.Add(new ZipFileEntry { FilenameInZip = entry.FullName, FileSize = entry.Length, ModifyTime = entry.LastWriteTime.DateTime });
        }
        return files;
    }

    /// <summary>
    /// Writes the entry's content to the file, replacing one that exists.
    /// </summary>
    public bool ExtractFile(ZipFileEntry file, string filename)
    {
        _archive.GetEntry(file.FilenameInZip).ExtractToFile(filename, true);
        return true;
    }

    public void Close()
    {
        _archive.Dispose();
    }

    public void Dispose()
    {
        Close();
    }
}
