/*
 * Reads and writes the solutions section of a puzzle file with BaseFile's chunk helpers. The
 * section is a SOLL tag and size, followed by one SOL1 chunk per solution, each a tag, a size and
 * twelve figure chunks in slot order. Loading first skips to SOLL, then reads SOL1 chunks until a
 * tag does not match or a read fails. Saving computes every size up front from GetDataSize, so the
 * sizes stay correct only while WriteFigureExp writes the layout GetDataSize counts.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Pentamino
{
    class SolutionData : BaseFile
    {
        // Returns new solutions or null
        public List<Solution> LoadSolutions(BinaryReader binReader)
        {
            // Skips any chunks before SOLL; null means no such section.
            if (!this.FindDataSection(binReader, FCC_Solutions))
                return null;


            // The section size is consumed; the end of the list is found from the chunks
            // themselves.
            int size = binReader.ReadInt32();
            List<Solution> sols = new List<Solution>();

            Solution sol = null;
            do
            {
                sol = LoadSolution(binReader);
                if (sol != null)
                    sols.Add(sol);
            }
            while (sol != null);

            // An empty list means the section exists but holds no readable solution.
            return sols;
        }

        private Solution LoadSolution(BinaryReader binReader)
        {
            try
            {
                // A tag that does not match ends the list.
                if (!this.CheckForTag(binReader, FCC_Solution))
                    return null;

                int size = binReader.ReadInt32();
                Solution sol = new Solution();

                for (int i = 0; i < 12; i++)
                {
                    sol.SetExportAt(i, this.ReadFigureExp(binReader));
                }
                return sol;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SaveSolutions(BinaryWriter binWriter, Solution[] sols)
        {
            // 8 covers each SOL1 tag and its size field, then twelve figure chunks.
            int length = (8 + 12 * this.GetDataSize()) * sols.Length;

            this.WriteTag(binWriter, FCC_Solutions);
            // With GetDataSize at 54 bytes, one solution takes 8 + 648 = 656 bytes, so three take
            // 1968.
            binWriter.Write(length);

            foreach (Solution sol in sols)
            {
                this.SaveSolution(binWriter, sol);
            }
        }

        private void SaveSolution(BinaryWriter binWriter, Solution sol)
        {
            // Twelve figure chunks of 54 bytes give a body of 648 bytes.
            int length = 12 * this.GetDataSize();

            this.WriteTag(binWriter, FCC_Solution);
            binWriter.Write(length);

            for (int i = 0; i < 12; i++)
            {
                this.WriteFigureExp(binWriter, sol.GetExportAt(i));
            }
        }
    }
}
