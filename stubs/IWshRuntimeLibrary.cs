// Stand-in for the Windows Script Host object model (COM, wshom.ocx) that ESMCmdConfig makes its
// Start Menu shortcuts with: only the members it calls. CreateShortcut gives a shortcut object for
// the file name; Save writes it: a ".url" file as an Internet shortcut (an INI file), any other
// as a Shell Link (.lnk) file whose target is a local path, with its description and icon.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Description { get; set; }
        string IconLocation { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public interface IWshURLShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink)
        {
            if (pathLink.EndsWith(".url", StringComparison.OrdinalIgnoreCase))
                return new WshURLShortcut(pathLink);
            return new WshShortcut(pathLink);
        }
    }

    class WshURLShortcut : IWshURLShortcut
    {
        readonly string m_path;

        public WshURLShortcut(string path)
        {
            m_path = path;
        }

        public string TargetPath { get; set; }

        public void Save()
        {
            File.WriteAllText(m_path, "[InternetShortcut]\r\nURL=" + TargetPath + "\r\n");
        }
    }

    class WshShortcut : IWshShortcut
    {
        // Shell Link flags: HasLinkInfo, HasName, HasIconLocation, IsUnicode.
        const int LinkFlags = 0x02 | 0x04 | 0x40 | 0x80;

        readonly string m_path;

        public WshShortcut(string path)
        {
            m_path = path;
        }

        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }

        /// <summary>
        /// Header, LinkInfo (a fixed volume and the target as its local base path), the name and
        /// icon strings, and the empty extra data block.
        /// </summary>
        public void Save()
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(m_path)))
            {
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(LinkFlags);
                w.Write(0x80);                  // FILE_ATTRIBUTE_NORMAL
                w.Write(new byte[24]);          // creation, access and write times
                w.Write(0);                     // file size
                w.Write(0);                     // icon index
                w.Write(1);                     // SW_SHOWNORMAL
                w.Write(new byte[12]);          // hot key, reserved

                byte[] basePath = Encoding.Default.GetBytes((TargetPath ?? "") + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                w.Write(headerSize + volumeIdSize + basePath.Length + 1);
                w.Write(headerSize);
                w.Write(1);                     // VolumeIDAndLocalBasePath
                w.Write(headerSize);
                w.Write(headerSize + volumeIdSize);
                w.Write(0);                     // no network location
                w.Write(headerSize + volumeIdSize + basePath.Length);
                w.Write(volumeIdSize);
                w.Write(3);                     // DRIVE_FIXED
                w.Write(0);                     // serial number
                w.Write(0x10);                  // label offset: the empty label that follows
                w.Write((byte)0);
                w.Write(basePath);
                w.Write((byte)0);               // empty common path suffix

                WriteString(w, Description);
                WriteString(w, IconLocation);
                w.Write(0);
            }
        }

        static void WriteString(BinaryWriter w, string text)
        {
            text = text ?? "";
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
