/*
 * Locates a replay file under Unity's persistent data path using the Replay_File setting. In
 * replay mode it reads and checks the file's header when constructed, provided the file exists,
 * and it can write a new header on request. The header is a length-prefixed marker string, then a
 * 16-bit version, then the recording time as 64-bit ticks. CreateFile writes these in the same
 * order Open reads them, so after a successful Open the Reader sits just past the header, ready
 * for the body. CloseFile resets the shared Reader and IsOpen state.
 */
using System;
using System.IO;
using TellaDor.Configuration;
using TellaDor.SimulatorModes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    /// <summary>The replay file named by the settings key "Replay_File", with its header.</summary>
    public class ReplayFileManager
    {
        /// <summary>
        /// Written first by CreateFile; Open rejects any file whose first string differs from it.
        /// </summary>
        private const string Mark = "SimuMineReplay";

        private readonly string _path;

        public bool HasFile
        {
            get { return _path != null; }
        }

        public bool IsOpen { get; private set; }
        public BinaryReader Reader { get; private set; }
        public ReplayVersion Version { get; private set; }
        public SessionInfo Session { get; private set; }

        public ReplayFileManager(IConfiguration configuration, ISimulatorModes simulatorModes)
        {
            string file;
            // A missing key leaves _path null, so HasFile is false. CreateFile needs HasFile to be
            // true, because File.Create rejects a null path.
            _path = configuration.TryGetValue("Replay_File", out file) ? Path.Combine(Application.persistentDataPath, file) : null;
            if (simulatorModes.IsReplayMode() && _path != null && File.Exists(_path))
            {
                Open();
            }
        }

        private void Open()
        {
            Reader = new BinaryReader(File.OpenRead(_path));
            string mark;
            try
            {
                mark = Reader.ReadString();
                Version = (ReplayVersion)Reader.ReadInt16();
                Session = new SessionInfo { RecordedAt = new DateTime(Reader.ReadInt64()) };
            }
            catch (IOException)
            {
                mark = null; // too short for a replay file's header
            }
            if (mark != Mark)
            {
                // Closes the stream opened above so a rejected file is not left held open; IsOpen
                // stays false.
                CloseFile();
                Debug.LogError("ReplayFileManager: " + _path + " is not a replay file");
                return;
            }
            IsOpen = true;
        }

        public BinaryWriter CreateFile(ReplayVersion version, SessionInfo session)
        {
            BinaryWriter writer = new BinaryWriter(File.Create(_path));
            writer.Write(Mark);
            writer.Write((short)version);
            writer.Write(session.RecordedAt.Ticks);
            return writer;
        }

        public void CloseFile()
        {
            if (Reader != null)
            {
                Reader.Close();
                Reader = null;
            }
            IsOpen = false;
        }
    }
}
