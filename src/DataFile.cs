/*
 * Reads and writes the puzzle files of one data folder through a single shared instance.
 * SetDataPath fixes the folder, which the listing and naming methods then search for *.ppz files.
 * Each load or save opens its path through OpenFileObject. OpenFileObject keeps at most one reader
 * and one writer in the shared FileObject. The stream then goes to the InfoData, SketchData,
 * SolutionData or StateData helper for the section needed, and CloseFileObject closes it again.
 * SaveSolution reads the whole file, closes it, then rewrites it from scratch with the new
 * solution added.
 */
using System.Collections.Generic;

namespace Pentamino
{
    // -------------------------------------------------------------------
    // PuzzleItem class
    // -------------------------------------------------------------------

    class PuzzleItem
    {
        // Data on each line of the Infos Listbox
        public string FilePath;
        public string Name;
        public string Author;

        /// <summary>
        /// A ListBox shows each item through ToString, so the list displays the puzzle name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }


    // -------------------------------------------------------------------
    // FileObject class
    // -------------------------------------------------------------------

    class FileObject
    {
        // The file DataFile works on and its open reader and writer, if any
        public string FilePath;
        public System.IO.BinaryReader BinReader;
        public System.IO.BinaryWriter BinWriter;
    }


    // -------------------------------------------------------------------
    // DataFile class
    // -------------------------------------------------------------------

    class DataFile
    {
        /// <summary>
        /// Shared by every load and save, so at most one read and one write can be open at a time;
        /// the methods here close what they opened when they finish.
        /// </summary>
        private FileObject m_fileObj = new FileObject();
        private InfoData m_infoData;
        private SketchData m_sketchData;
        private SolutionData m_solutionData;
        private StateData m_stateData;
        /// <summary>
        /// Holds only the latest message given to LastError, which only PrepareListBoxWithPuzzles
        /// calls; starts empty.
        /// </summary>
        string m_lastErrorDescr = "";

        /// <summary>
        /// Static and set by SetDataPath before any listing or naming. GetNewAvailableFileName
        /// joins it directly to a file name, so it must end with a directory separator.
        /// </summary>
        private static string m_dataPath;
        private static DataFile m_instance;

        /// <summary>
        /// Creates the folder when it is missing. An empty string is stored without creating
        /// anything.
        /// </summary>
        public static void SetDataPath(string dataPath)
        {
            if (!System.IO.Directory.Exists(dataPath) && dataPath != "")
                System.IO.Directory.CreateDirectory(dataPath);
            m_dataPath = dataPath;
        }

        public string GetLastErrorDescription()
        {
            return m_lastErrorDescr;
        }

        private void LastError(string s)
        {
            m_lastErrorDescr = s;
        }

        /// <summary>
        /// Creates the one instance on the first call and returns that same object afterwards; the
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static DataFile Instance()
        {
            if (m_instance == null)
            {
                m_instance = new DataFile();
            }
            return m_instance;
        }

        private DataFile()
        {
            m_infoData = new InfoData();
            m_stateData = new StateData();
            m_sketchData = new SketchData();
            m_solutionData = new SolutionData();
        }

        /// <summary>
        /// Adds one entry per .ppz file in the data folder and keeps going past failures. Returns
        /// true only when every file gave a PuzzleItem. Otherwise the message for the last failing
        /// file stays in GetLastErrorDescription.
        /// </summary>
        public bool PrepareListBoxWithPuzzles(System.Windows.Forms.ListBox lb)
        {
            lb.Items.Clear();
            bool ret = true;

            string[] names = System.IO.Directory.GetFiles(m_dataPath, "*.ppz");
            foreach(string name in names)
            {
                try
                {
                    PuzzleItem item = m_infoData.GetPuzzleItem(name);
                    if (item == null)
                    {
                        LastError("Error in file: " + name);
                        ret = false;
                    }
                    lb.Items.Add(item);
                }
                catch(System.Exception)
                {
                    LastError("Cannot read: " + name);
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Files are named by number: the highest numeric name plus one, padded to eight digits.
        /// For example, 00000007.ppz and 00000012.ppz give 00000013.ppz, and an empty folder gives
        /// 00000001.ppz. Every .ppz name must be numeric, as Convert.ToInt32 throws for any other.
        /// </summary>
        public string GetNewAvailableFileName()
        {
            int maxFileNumber = 0;
            string[] names = System.IO.Directory.GetFiles(m_dataPath, "*.ppz");
            foreach (string name in names)
            {
                string nameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(name);
                int fileNumber = System.Convert.ToInt32(nameWithoutExt);
                if (fileNumber > maxFileNumber)
                    maxFileNumber = fileNumber;
            }
            string fileName = string.Format("{0:D8}.ppz", maxFileNumber + 1);
            return (m_dataPath + fileName);
        }

        /// <summary>
        /// Returns null when the signature does not match. A file that passes the signature but has
        /// no info section also yields null.
        /// </summary>
        public InfoHeader LoadInfoHeader(string path)
        {
            InfoHeader ih = null;

            if (OpenFileObject(path, false))
            {
                if (!m_infoData.ReadSignature(m_fileObj.BinReader))
                {
                    CloseFileObject(false);
                    return null;
                }
                if (m_infoData.FindInfoData(m_fileObj.BinReader))
                {
                    ih = m_infoData.LoadInfoHeader(m_fileObj.BinReader);
                }
                CloseFileObject(false);
                return ih;
            }
            return null;
        }

        /// <summary>
        /// Gives null for a bad signature, a missing sketch section or any exception, closing the
        /// reader in each case.
        /// </summary>
        public Sketch LoadSketch(string filePath)
        {
            try
            {
                if (OpenFileObject(filePath, false))
                {
                    Sketch sk = null;
                    if (!m_sketchData.ReadSignature(m_fileObj.BinReader))
                    {
                        CloseFileObject(false);
                        return null;
                    }
                    if (m_sketchData.FindSketchData(m_fileObj.BinReader))
                    {
                        sk = m_sketchData.LoadData(m_fileObj.BinReader);
                    }

                    CloseFileObject(false);
                    return sk;
                }
                return null;
            }
            catch (System.Exception)
            {
                CloseFileObject(false);
                return null;
            }
        }


        /// <summary>
        /// OpenFileObject opens with FileMode.Create, which truncates an existing file. Saving a
        /// sketch over a puzzle therefore drops its header and solutions. Any exception gives false
        /// after the writer is closed.
        /// </summary>
        public bool SaveSketch(string filePath, Sketch sk)
        {
            try
            {
                if (OpenFileObject(filePath, true))
                {
                    // Write signature tag
                    m_sketchData.WriteSignature(m_fileObj.BinWriter);
                    // Write empty info header
                    m_infoData.SaveInfoHeader(m_fileObj.BinWriter, new InfoHeader());
                    // Write sketch into file object
                    m_sketchData.SaveData(m_fileObj.BinWriter, sk);

                    CloseFileObject(true);
                    return true;
                }
                return false;
            }
            catch(System.Exception)
            {
                CloseFileObject(true);
                return false;
            }
        }

        /// <summary>
        /// Throws for an empty path, a bad signature or a missing sketch. Returns false when the
        /// same shape is already stored, leaving the file untouched. Otherwise it rewrites the
        /// whole file with the header count raised by one.
        /// </summary>
        public bool SaveSolution(string filePath, Figure[] figures)
        {
            if (filePath == "")
                throw new System.Exception("File path is not specified.");

            if (!OpenFileObject(filePath, false))
                throw new System.Exception("Cannot open file.");

            if (!m_infoData.ReadSignature(m_fileObj.BinReader))
            {
                CloseFileObject(false);
                throw new System.Exception("Cannot add new data (bad file).");
            }

            InfoHeader infoHeader = null;
            if (m_infoData.FindInfoData(m_fileObj.BinReader))
                infoHeader = m_infoData.LoadInfoHeader(m_fileObj.BinReader);

            Sketch sketch;
            if (m_sketchData.FindSketchData(m_fileObj.BinReader))
                sketch = m_sketchData.LoadData(m_fileObj.BinReader);
            else
            {
                CloseFileObject(false);
                throw new System.Exception("Cannot add new data (no sketch).");
            }

            // A null list from SolutionData is treated as no solutions.
            List<Solution> solutions = m_solutionData.LoadSolutions(m_fileObj.BinReader);
            int nSolutions = 0;
            if(solutions != null)
                nSolutions = solutions.Count;
            else
                solutions = new List<Solution>();
            
            // The reader must be closed before the path is reopened with FileMode.Create. That
            // open truncates the file, and File.Open without a share mode refuses a file that is
            // still held open.
            CloseFileObject(false);     // Reading from file is finished
            
            // Compare the shape
            Solution newSolution = new Solution(figures);
            bool fDuplicateExists = false;
            if (nSolutions > 0)
            {
                // A stored solution counts as a duplicate when its GetHashFromShape value equals
                // the new one's.
                int hash = newSolution.GetHashFromShape();
                foreach (Solution s in solutions)
                {
                    if (hash == s.GetHashFromShape())
                    {
                        fDuplicateExists = true;
                        break;
                    }
                }
            }
            if (fDuplicateExists)
                return false;

            // Example: a file holding 2 solutions is rewritten with NumSolutions 3. A file with no
            // info header gets a fresh InfoHeader carrying that count.
            nSolutions++;

            // Adding new info about the number of solutions
            if (infoHeader == null)
                infoHeader = new InfoHeader();
            infoHeader.NumSolutions = nSolutions;

            // Rewrite the file with new data
            if (!OpenFileObject(filePath, true))
                throw new System.Exception("Cannot save to file.");

            // Write signature tag
            m_infoData.WriteSignature(m_fileObj.BinWriter);

            // Write info header
            m_infoData.SaveInfoHeader(m_fileObj.BinWriter, infoHeader);
            
            // Write sketch
            m_sketchData.SaveData(m_fileObj.BinWriter, sketch);
            
            // Write new bunch of solutions
            solutions.Add(newSolution);
            m_solutionData.SaveSolutions(m_fileObj.BinWriter, solutions.ToArray());

            CloseFileObject(true);      // Saving to file is finished
            return true;
        }

        /// <summary>
        /// Returns null on any failure. This includes a null list from SolutionData, since ToArray
        /// on it throws and the catch handles it.
        /// </summary>
        public Solution[] LoadSolutions(string filePath)
        {
            try
            {
                if (!OpenFileObject(filePath, false))
                    throw new System.Exception("Cannot open file.");

                List<Solution> solutions = m_solutionData.LoadSolutions(m_fileObj.BinReader);

                CloseFileObject(false);
                return solutions.ToArray();
            }
            catch (System.Exception)
            {
                CloseFileObject(false);
                return null;
            }
        }

        /// <summary>
        /// Returns null for a missing file, a wrong signature or any exception while loading, and
        /// closes the reader.
        /// </summary>
        public GameStateInfo LoadGameState(string filePath)
        {
            try
            {
                if (!OpenFileObject(filePath, false))
                    throw new System.Exception("Cannot open file.");

                if (!m_stateData.ReadSignature(m_fileObj.BinReader))
                    throw new System.Exception("Invalid file header.");

                GameStateInfo gsInfo = m_stateData.Load(m_fileObj.BinReader);

                CloseFileObject(false);
                return gsInfo;
            }
            catch (System.Exception)
            {
                CloseFileObject(false);
                return null;
            }
        }

        /// <summary>
        /// Exceptions are not caught here; GamePadCtrl.SaveGameState turns them into false.
        /// </summary>
        public void SaveGameState(string filePath, string pathToSketch, Figure[] figures)
        {
            if (!OpenFileObject(filePath, true))
                throw new System.Exception("Cannot save to file.");

            // Write the file signature
            m_stateData.WriteSignature(m_fileObj.BinWriter);

            // Save the game state: sketch path and figures
            m_stateData.Save(m_fileObj.BinWriter, pathToSketch, figures);

            CloseFileObject(true);
        }

        /// <summary>
        /// Failures are swallowed; File.Delete also does nothing when the file does not exist.
        /// </summary>
        public void DeleteFile(string fileName)
        {
            try
            {
                System.IO.File.Delete(fileName);
            }
            catch (System.Exception)
            {
                // Ignore the exception cause the game was finished and no suspended games
            }
        }

        /// <summary>
        /// For saving, it opens a writer with FileMode.Create, which makes or truncates the file.
        /// For reading, it opens a reader with FileMode.Open, which throws when the file is
        /// missing. An earlier stream of the same kind is closed first. Failures arrive as
        /// exceptions, so true is the only value returned.
        /// </summary>
        private bool OpenFileObject(string filePath, bool saveToFile)
        {
            m_fileObj.FilePath = filePath;
            if (saveToFile)
            {
                if (m_fileObj.BinWriter != null)
                    m_fileObj.BinWriter.Close();
                m_fileObj.BinWriter = new System.IO.BinaryWriter(System.IO.File.Open(filePath, System.IO.FileMode.Create));
            }
            else
            {
                if(m_fileObj.BinReader != null)
                    m_fileObj.BinReader.Close();
                m_fileObj.BinReader = new System.IO.BinaryReader(System.IO.File.Open(filePath, System.IO.FileMode.Open));
            }
            return true;
        }

        /// <summary>
        /// Closes only the reader or only the writer, as asked. Nulling the field lets a repeated
        /// close, or the next open, skip it.
        /// </summary>
        private bool CloseFileObject(bool saveToFile)
        {
            if (saveToFile)
            {
                if (m_fileObj.BinWriter != null)
                    m_fileObj.BinWriter.Close();
                m_fileObj.BinWriter = null;
            }
            else
            {
                if (m_fileObj.BinReader != null)
                    m_fileObj.BinReader.Close();
                m_fileObj.BinReader = null;
            }
            return true;
        }
    }
}
