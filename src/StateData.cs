using System;
using System.IO;

namespace Pentamino
{
    // -------------------------------------------------------------------
    // GameStateInfo class
    // -------------------------------------------------------------------

    class GameStateInfo
    {
        // What a postponed game keeps: the puzzle's file and every figure
        public string PathToSketch;
        public FigureExp[] Figures;
    }


    // -------------------------------------------------------------------
    // StateData class
    // -------------------------------------------------------------------

    /// <summary>
    /// The saved game: after the signature, the sketch path, then one FigureExp chunk per figure
    /// with the figure's position in pixels.
    /// </summary>
    class StateData : BaseFile
    {
        private const int NumberOfFigures = 12;

        // Call after writing the signature
        public void Save(BinaryWriter binWriter, string pathToSketch, Figure[] figures)
        {
            WriteTag(binWriter, FCC_PathToSketch);
            WriteString(binWriter, pathToSketch);

            foreach (Figure fig in figures)
            {
                WriteTag(binWriter, FCC_FigureExp);
                binWriter.Write(GetDataSize());
                WriteFigureExp(binWriter, fig.Export(0, 0, false));
            }
        }

        // Call after reading the signature; a file that is not a saved game throws
        public GameStateInfo Load(BinaryReader binReader)
        {
            GameStateInfo gsInfo = new GameStateInfo();

            if (!CheckForTag(binReader, FCC_PathToSketch))
                throw new Exception("Not a saved game.");
            gsInfo.PathToSketch = ReadString(binReader);

            gsInfo.Figures = new FigureExp[NumberOfFigures];
            for (int i = 0; i < NumberOfFigures; i++)
            {
                if (!CheckForTag(binReader, FCC_FigureExp))
                    throw new Exception("File is corrupted.");
                int size = binReader.ReadInt32();
                gsInfo.Figures[i] = ReadFigureExp(binReader);
            }
            return gsInfo;
        }
    } // StateData
} // Pentamino
