using System;
using System.IO;

namespace Pentamino
{
	/// <summary>
	/// Base class for reading and writing tagged chunk data files.
	/// </summary>
	class BaseFile
	{
        /// <summary>
        /// Written right after the RIFF tag and its length; ReadSignature requires the same length
        /// and every byte.
        /// </summary>
        private readonly byte[] m_refSignature = { 80, 101, 110, 116, 97, 109, 105, 110, 111 };

        // Compile a FourCC integer from a FourCC string.
        private static int ToFourCC(string fourCC)
        {
            // Ensure string is 4 chars long.
            if (fourCC.Length != 4)
            {
                // Throw an exception if not.
                throw new Exception("FourCC strings must be 4 characters long (" + fourCC + ").");
            }
            // Compile int from ascii string.
            int fcc = (fourCC[3] << 24) + (fourCC[2] << 16) + (fourCC[1] << 8) + (fourCC[0]);
            // The first char goes in the low byte: "RIFF" packs as 0x46464952, so BinaryWriter's
            // little-endian output keeps the string's byte order.
            return fcc;
        }

        // Key tags used to parse file.
        protected static readonly int FCC_RIFF = ToFourCC("RIFF");
        protected static readonly int FCC_InfoHeader = ToFourCC("INFO");
        protected static readonly int FCC_Version = ToFourCC("VERS");
        protected static readonly int FCC_NumSolutions = ToFourCC("NSOL");
        protected static readonly int FCC_Sketch = ToFourCC("SCTH");
        protected static readonly int FCC_Name = ToFourCC("NAME");
        protected static readonly int FCC_Author = ToFourCC("AUTH");
        protected static readonly int FCC_SizeX = ToFourCC("SIZX");
        protected static readonly int FCC_SizeY = ToFourCC("SIZY");
        protected static readonly int FCC_Cells = ToFourCC("CELL");
        protected static readonly int FCC_Solutions = ToFourCC("SOLL");
        protected static readonly int FCC_Solution = ToFourCC("SOL1");
        protected static readonly int FCC_FigExportX = ToFourCC("FIDX");
        protected static readonly int FCC_FigExportY = ToFourCC("FIDY");
        protected static readonly int FCC_FigExportType = ToFourCC("FTYP");
        protected static readonly int FCC_FigExportCells = ToFourCC("FCEL");
        protected static readonly int FCC_PathToSketch = ToFourCC("PATH");
        protected static readonly int FCC_FigureExp = ToFourCC("FEXP");

		#region Constructors
		public BaseFile()
		{
		}
		#endregion Constructors

		#region Common stuf of working with files

		/// <summary>
		/// Reads the file signature.
		/// </summary>
		/// <param name="binReader">The bin reader.</param>
		/// <returns></returns>
		public bool ReadSignature(BinaryReader binReader)
		{
			// The int after RIFF must equal the signature length; it is not a file size.
			// End-of-stream exceptions are not caught here.
			if (this.CheckForTag(binReader, FCC_RIFF) == false)
				return false;

			int signatureSize = binReader.ReadInt32();
			if (signatureSize != m_refSignature.Length)
				return false;

			byte[] sign = binReader.ReadBytes(m_refSignature.Length);
			for (int i = 0; i < sign.Length; i++)
				if (sign[i] != m_refSignature[i])
					return false;

			return true;
		}

		public void WriteSignature(BinaryWriter binWriter)
		{
			this.WriteTag(binWriter, FCC_RIFF);

			// Write signature size and the signature itself.
			binWriter.Write(m_refSignature.Length);
			binWriter.Write(m_refSignature);
		}

		protected bool CheckForTag(BinaryReader binReader, int tag)
		{
			// Four bytes are consumed even on a mismatch; FindDataSection relies on this to read
			// the chunk size next.
			int fileTag = binReader.ReadInt32();
			if (fileTag != tag)
				return false;
			return true;
		}

		protected string ReadString(BinaryReader binReader)
		{
			string str;
			try
			{
				// The prefix is a byte count, twice the char count, as WriteString stores it: 10
				// for a 5-char string.
				int byteCount = binReader.ReadInt32();
				int charCount = byteCount / 2;
				str = new string(binReader.ReadChars(charCount));
			}
			catch (EndOfStreamException)
			{
				// Rethrown as a plain Exception; callers that catch Exception turn it into a
				// failed load.
				throw new Exception("Unexpected end of file.");
			}
			return str;
		}

		protected int ReadNumber(BinaryReader binReader)
		{
			int number;
			try
			{
				int size = binReader.ReadInt32();
				// A number chunk must declare size 4; anything else is reported as corruption.
				if (size == 4)
					number = binReader.ReadInt32();
				else
					throw new Exception("File is corrupted.");
			}
			catch (EndOfStreamException)
			{
				throw new Exception("Unexpected end of file.");
			}
			return number;
		}
		
		protected byte[] ReadArray(BinaryReader binReader)
		{
			byte[] buf;
			try
			{
				int size = binReader.ReadInt32();
				// ReadBytes returns fewer bytes at end of stream instead of throwing, so buf may
				// be shorter than size.
				buf = binReader.ReadBytes(size);
			}
			catch(EndOfStreamException)
			{
				throw new Exception("Unexpected end of file.");
			}
			return buf;
		}

		protected void WriteTag(BinaryWriter binWriter, int tag)
		{
			binWriter.Write(tag);
		}

		protected void WriteString(BinaryWriter binWriter, String str)
		{
			char[] ar = str.ToCharArray();
			// Twice the char count, matching what ReadString halves.
			binWriter.Write(ar.Length*2);
			binWriter.Write(ar);
		}

		protected void WriteNumber(BinaryWriter binWriter, int number)
		{
			// Write size
			binWriter.Write(4);
			// Write value
			binWriter.Write(number);

		}

        /// <summary>
        /// One figure's offsets, type and five set cells, as solutions and the saved game store
        /// them.
        /// </summary>
        protected FigureExp ReadFigureExp(BinaryReader binReader)
        {
            FigureExp figExp = new FigureExp();

            // Sub-tags are consumed but not matched; fields are taken by position, so the
            // order must stay as WriteFigureExp writes it.
            this.CheckForTag(binReader, FCC_FigExportX);
            figExp.OffsetX = this.ReadNumber(binReader);

            this.CheckForTag(binReader, FCC_FigExportY);
            figExp.OffsetY = this.ReadNumber(binReader);

            this.CheckForTag(binReader, FCC_FigExportType);
            figExp.Type = (FigureType)this.ReadNumber(binReader);

            this.CheckForTag(binReader, FCC_FigExportCells);
            byte[] cells = this.ReadArray(binReader);

            // Convert set of indexes of set cells into format used by FigureExp. Format is [x, y][s, t].
            for (int icell = 0; icell < cells.Length; icell += 2)
            {
                // Bytes come in (x, y) pairs, one pair per set cell; an odd length throws
                // and drops what is being read.
                figExp.SetAt(cells[icell], cells[icell + 1], 1);
            }

            return figExp;
        }

        // The size of one figure's chunk, as WriteFigureExp writes it
        protected int GetDataSize()
        {
            // 3 * 12 bytes for the X, Y and type triplets plus 18 for cells (4 tag, 4 size, 10
            // data) gives 54.
            int length = 0;
            
            length += 3 * 4; // offset x: tag, size and value

            length += 3 * 4; // offset y: tag, size and value

            length += 3 * 4; // type: tag, size and value
                
            length += 18; // cells: tag, size and 5 cells with two byte indexes (x, y)

            return length;
        }

        protected void WriteFigureExp(BinaryWriter binWriter, FigureExp figExp)
        {
            this.WriteTag(binWriter, FCC_FigExportX);
            this.WriteNumber(binWriter, figExp.OffsetX);

            this.WriteTag(binWriter, FCC_FigExportY);
            this.WriteNumber(binWriter, figExp.OffsetY);

            this.WriteTag(binWriter, FCC_FigExportType);
            this.WriteNumber(binWriter, (int)figExp.Type);

            this.WriteTag(binWriter, FCC_FigExportCells);

            // Declares exactly 10 bytes, so every figure must have exactly five set cells in
            // its 5x5 grid.
            int dataLength = 5 * 2; // 5 set cells, each stored as byte indexes (x, y)
            binWriter.Write(dataLength);

            // Row by row, each cell written as (column, row), the (x, y) order ReadFigureExp
            // passes to SetAt.
            for (int r = 0; r < 5; r++)
            {
                for (int c = 0; c < 5; c++)
                {
                    if (figExp.GetAt(c, r) != 0)
                    {
                        binWriter.Write((byte)c);
                        binWriter.Write((byte)r);
                    }
                }
            }
        }
		#endregion

		#region Reading from file

		// Find a data section. Used when loading file.
		public bool FindDataSection(BinaryReader binReader, int fcc)
		{
			bool found = false;

			try
			{
				// Scans flat from the current position: each non-matching chunk is skipped whole
				// by its size, so tags nested inside it are never seen. Needs a seekable stream.
				while (!found)
				{
					if (this.CheckForTag(binReader, fcc))
						found = true;
					else
					{
						int size = binReader.ReadInt32();
						// Go to end of Chunk data.
						binReader.BaseStream.Position += size;
					}
				}
				// On success the reader sits just after the tag, before the chunk size.
				return found;
			}
			catch (Exception)
			{
				// Running off the end, or any other read failure, means the tag is absent.
				return false;
			}
		}

		/// <summary>
		/// Moves the reader to the sketch data section.
		/// </summary>
		/// <param name="binReader">The bin reader.</param>
		public bool FindSketchData(BinaryReader binReader)
		{
			return this.FindDataSection(binReader, FCC_Sketch);
		}

		public bool FindInfoData(BinaryReader binReader)
		{
			return this.FindDataSection(binReader, FCC_InfoHeader);
		}

		public bool FindSolutionData(BinaryReader binReader)
		{
			return this.FindDataSection(binReader, FCC_Solutions);
		}
		#endregion
	}
}
