/*
 * Writes and reads the sketch section of a puzzle file. The section holds a sketch tag and byte
 * count, then tagged name, author, width, height and the filled cells, each cell as an x byte and
 * a y byte. When the sketch has exactly 60 cells, the written size is trimmed to the box around
 * the filled cells and coordinates are shifted to that box's corner. Both directions turn any
 * exception into a null or false result.
 */
using System.IO;

namespace Pentamino
{
    // -------------------------------------------------------------------
    // SketchData class
    // -------------------------------------------------------------------

    class SketchData : BaseFile
    {
        /// <summary>
        /// Length of the cell list for 60 cells at two bytes each.
        /// </summary>
        private const int SketchBytesCount = 120;

        // Call after reading the method's signature and setting the position
        // at the beginning of the info data
        public Sketch LoadData(BinaryReader binReader)
        {
            try
            {
                // Consumes the byte count written after the sketch tag; only the tagged fields
                // that follow are used.
                int nBytes = binReader.ReadInt32();

                Sketch sk = new Sketch();

                CheckForTag(binReader, FCC_Name);
                sk.Name = ReadString(binReader);

                CheckForTag(binReader, FCC_Author);
                sk.Author = ReadString(binReader);

                CheckForTag(binReader, FCC_SizeX);
                sk.SizeX = ReadNumber(binReader);

                CheckForTag(binReader, FCC_SizeY);
                sk.SizeY = ReadNumber(binReader);

                CheckForTag(binReader, FCC_Cells);
                byte[] data = ReadArray(binReader);

                // Each stored pair (x, y) marks one cell. A pair outside SizeX by SizeY, or an
                // odd-length array, throws, and the catch turns that into null.
                sk.Cells = new byte[sk.SizeX, sk.SizeY];
                for (int i = 0; i < data.Length; i += 2)
                {
                    sk.Cells[data[i], data[i+1]] = 1;
                }

                return sk;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception gives false, and part of the section may already be written by then.
        /// </summary>
        public bool SaveData(BinaryWriter binWriter, Sketch sk)
        {
            try
            {
                int dataSize = GetDataSize(sk);

                // Sketch tag
                WriteTag(binWriter, FCC_Sketch);
                binWriter.Write(dataSize);

                // Name tag
                WriteTag(binWriter, FCC_Name);
                WriteString(binWriter, sk.Name);

                // Author tag
                WriteTag(binWriter, FCC_Author);
                WriteString(binWriter, sk.Author);

                // Cells tag
                WriteSketchCells(binWriter, sk);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        // --------------------

        private int GetDataSize(Sketch sk)
        {
            // Counts 8 bytes ahead of each of the five fields plus the field's payload. Example:
            // name length 4, author length 3 and 60 cells give 12 + 11 + 12 + 12 + 128 = 175.
            int size = 0;

            size += 8 + sk.Name.Length;
            size += 8 + sk.Author.Length;
            size += 8 + 4;
            size += 8 + 4;
            size += 8 + sk.GetNumberOfCells() * 2;

            return size;
        }

        private void WriteSketchCells(BinaryWriter binWriter, Sketch sk)
        {
            int cellBytesCount = sk.GetNumberOfCells()*2;
            // Without trimming, the whole grid is written from (0, 0).
            int xMin = 0, yMin = 0, xMax = sk.SizeX-1, yMax = sk.SizeY-1;
            
            // Trim to the occupied area only for a complete sketch
            if (cellBytesCount == SketchBytesCount)       
                GetDimensions(sk, out xMin, out yMin, out xMax, out yMax);

            int sizeX = xMax - xMin + 1;
            int sizeY = yMax - yMin + 1;

            // SizeX tag
            WriteTag(binWriter, FCC_SizeX);
            WriteNumber(binWriter, sizeX);

            // SizeY tag
            WriteTag(binWriter, FCC_SizeY);
            WriteNumber(binWriter, sizeY);

            // Cells tag
            WriteTag(binWriter, FCC_Cells);
            binWriter.Write(cellBytesCount);
            // Writes cells row by row, left to right, each relative to (xMin, yMin). Each
            // coordinate must stay below 256 to fit in a byte.
            for (int j = yMin; j <= yMax; j++)
            {
                for (int i = xMin; i <= xMax; i++)
                {
                    if (sk.Cells[i, j] != 0)
                    {
                        binWriter.Write((byte)(i - xMin));
                        binWriter.Write((byte)(j - yMin));
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the box around the filled cells. Columns are scanned for the top and bottom
        /// filled rows, and rows for the left and right filled columns. It is called only for a
        /// sketch that has filled cells, where the int.MaxValue starting values get replaced.
        /// </summary>
        private void GetDimensions(Sketch sk, out int xMin,  out int yMin, out int xMax, out int yMax)
        {
            xMin = int.MaxValue;
            yMin = int.MaxValue;
            xMax = 0;
            yMax = 0;
            for (int i = 0; i < sk.SizeX; i++)
            {
                for (int j = 0; j < sk.SizeY; j++)
                {
                    if (sk.Cells[i, j] != 0)
                    {
                        if (yMin > j)
                        {
                            yMin = j;
                            break;
                        }
                    }
                }
                for (int j = sk.SizeY-1; j >= 0; j--)
                {
                    if (sk.Cells[i, j] != 0)
                    {
                        if (yMax < j)
                        {
                            yMax = j;
                            break;
                        }
                    }
                }
            }
            for (int j = 0; j < sk.SizeY; j++)
            {
                for (int i = 0; i < sk.SizeX; i++)
                {
                    if (sk.Cells[i, j] != 0)
                    {
                        if (xMin > i)
                        {
                            xMin = i;
                            break;
                        }
                    }
                }
                for (int i = sk.SizeX-1; i >= 0; i--)
                {
                    if (sk.Cells[i, j] != 0)
                    {
                        if (xMax < i)
                        {
                            xMax = i;
                            break;
                        }
                    }
                }
            }
        }
    }
}
