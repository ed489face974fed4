/*
 * Reads and writes parts of the puzzle file format through tag helpers inherited from BaseFile.
 * GetPuzzleItem opens a file only to pull a puzzle's name and author, and the InfoHeader pair
 * writes and reads a version number and a solution count, each as a tagged number. LoadInfoHeader
 * expects the reader to sit just past the header tag, since SaveInfoHeader writes that tag before
 * the length.
 */
using System;
using System.IO;

namespace Pentamino
{
    internal class InfoHeader
    {
        // File version
        private const int CurrentFileVersion = 100;
        /// <summary>
        /// Starts at 100 for a new header; LoadInfoHeader overwrites it with the value stored in
        /// the file.
        /// </summary>
        public int Version;
        public int NumSolutions;

        public InfoHeader()
        {
            NumSolutions = 0;
            Version = CurrentFileVersion;
        }
    } // InfoHeader

    internal class InfoData : BaseFile
    {
        public PuzzleItem GetPuzzleItem(string filePath)
        {
            BinaryReader binReader = null;
            try
            {
                // Stays null, and null is returned, when the signature check or the search for
                // sketch data fails.
                PuzzleItem item = null;

                // The reader is closed on either path; any failure is rethrown as one generic
                // exception.
                binReader = new BinaryReader(File.Open(filePath, FileMode.Open));
                if (ReadSignature(binReader))
                {
                    // Skip to data
                    if (FindSketchData(binReader))
                    {
                        // Read header
                        int length = binReader.ReadInt32();

                        // Read data
                        item = new PuzzleItem();
                        item.FilePath = filePath;
                        // Name and author are each optional, but are looked for in this order.
                        if (CheckForTag(binReader, FCC_Name))
                            item.Name = ReadString(binReader);
                        if (CheckForTag(binReader, FCC_Author))
                            item.Author = ReadString(binReader);
                    }
                }
                binReader.Close();
                return item;
            }
            catch (System.Exception)
            {
                if (binReader != null)
                    binReader.Close();
                throw new System.Exception("Failed load puzzle info.");
            }
        } // GetPuzzleItem

        /// <summary>
        /// Reads the length, then the version and the solution count; the tag checks' results are
        /// not acted on, and any exception while reading gives null rather than a partial header.
        /// </summary>
        public InfoHeader LoadInfoHeader(BinaryReader binReader)
        {
            try
            {
                // Header header
                int length = binReader.ReadInt32();
                InfoHeader info = new InfoHeader();

                // Read file version
                CheckForTag(binReader, FCC_Version);
                info.Version = ReadNumber(binReader);

                // Read number of solved puzzles (can be zero)
                CheckForTag(binReader, FCC_NumSolutions);
                info.NumSolutions = ReadNumber(binReader);

                return info;
            }
            catch (Exception)
            {
                return null;
            }
        } // LoadInfoHeader

        public bool SaveInfoHeader(BinaryWriter binWriter, InfoHeader info)
        {
            try
            {
                // Header header
                int length = GetDataSize();
                // The tag goes before the length, and the length before the fields it covers.
                WriteTag(binWriter, FCC_InfoHeader);
                binWriter.Write(length);

                // Write file version
                WriteTag(binWriter, FCC_Version);
                WriteNumber(binWriter, info.Version);
                // Write number of solutions
                WriteTag(binWriter, FCC_NumSolutions);
                WriteNumber(binWriter, info.NumSolutions);

                return true;
            }
            catch (Exception)
            {
                // Fields already written before a failure stay in the stream.
                return false;
            }
        } // SaveInfoHeader

        /// <summary>
        /// Fixed at 24, twelve counted for each of the two tagged numbers, so adding a field to the
        /// header means adding its size here too.
        /// </summary>
        private int GetDataSize()
        {
            int dataSize;

            dataSize = 0;
            dataSize += 12; // Version
            dataSize += 12; // NumSolutions

            return dataSize;
        } // GetDataSize
    } // InfoData
} // Pentamino
