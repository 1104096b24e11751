/*
 * Runs one operation of the SDImport library, chosen by the first command-line argument, and
 * reports the outcome in text files. Main dispatches on args[0] to one static method per command.
 * Each method scans every argument for /Name=value pairs, sets the drive path on the single shared
 * SDImport instance, calls the matching library method and writes the result. The out file's first
 * line is 1 for success or 0 for failure, followed by messages, while a separate log file gets
 * per-record detail. Any exception is caught in Main and only printed to the console.
 */
using Its.SDImport.Base.Serv_UtilitySD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ConsoleApplication5

{
    /// <summary>
    /// Holds only static members, so every command handler shares the one SDImport instance below
    /// and its DriveProcedure setting.
    /// </summary>
    class Program
    {
       /// <summary>
       /// Created once per process. Each handler except DEspando assigns DriveProcedure on it
       /// before calling the library, so that value always comes from the current command line.
       /// </summary>
       static SDImport _DriveProcedure = new SDImport();
        /// <summary>
        /// Used by every parameter parser. Split on '=' turns "/NomeFileOut=c:\out.txt" into
        /// "/NomeFileOut" and "c:\out.txt", and index 1 takes the value. Text after a second '=' is
        /// dropped, and an argument with no '=' makes index 1 throw IndexOutOfRangeException, which
        /// Main catches.
        /// </summary>
        static char[] delimiterChars = { '=' };


        /// <summary>
        /// Asks the library for the drive list and writes it to the /NomeFileOut file. Nothing is
        /// written when that parameter is missing.
        /// </summary>
        public static void DEspando(string[] Param)
        {

            string FileOut="";    

            // Contains matches the name anywhere in the argument, not only as a prefix. If the
            // name appears more than once, the last matching argument wins.
            foreach (var item in Param)
	        {
               if (item.Contains("/NomeFileOut"))
		        {
                  FileOut= item.Split(delimiterChars)[1];
		        }
            }
            
            if (FileOut != "")
            {
                  StringBuilder lg = new StringBuilder();
                  // DriveProcedure is not set here, so the call runs with whatever the shared
                  // instance holds in a fresh process.
                  var Result = _DriveProcedure.RetDriveITSProcedure();
                  if (Result.Esito==true)
                  {
                      // Success layout: "1", then each log line, then the first drive, for example
                      // "1", messages, "G:\ES".
                      lg.AppendLine("1");
                      foreach (var ss in Result .LogEsito)
	                 {
	                     lg.AppendLine(ss);	 
	                 }
                         // Guarded so that an empty drive list still gives a valid success file,
                         // with only "1" and the log lines.
                         if (Result.ElencoDrive.Count>0)
                      lg.AppendLine(Result.ElencoDrive[0]);
                  }
                  // A separate check rather than an else. With Esito false the file holds "0" and
                  // the log lines but no drive.
                  if (Result.Esito==false)
                  {   
                      lg.AppendLine("0");
                      foreach (var ss in Result.LogEsito)
                      {
                          lg.AppendLine(ss);
                      }
                  }
                    // Overwrites any existing file at that path.
                    File.WriteAllText(FileOut,lg.ToString());
            }
        
        }

        /* ESEMPIO RICHIMAMO DEl prog
        /ImportAnagrafica /PathFileAna="c:\temp\Import\ANAGRAFICA.txt" /NomeFileOut="c:\temp\Import\OUT.TXT" /NomeFileLog="c:\temp\Import\LOG.TXT" /DriveEspando="G:\ES\"*/

        public static void ImportAnagrafica(string[] Param)
        {
            // Imports personal data records from the /PathFileAna file, writes a column report of
            // the records to /NomeFileLog, and writes 1 or 0 with messages to /NomeFileOut. The
            // usage example above shows the expected arguments.
            string PathFileAnagrafica = "";
            string FileOut = "";
            string FileLog = "";
            string DriveProcedure="";
            foreach (var item in Param)
            {
                if (item.Contains("/PathFileAna"))
                {
                    PathFileAnagrafica = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/NomeFileOut"))
                {
                    FileOut = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/NomeFileLog"))
                {
                    FileLog = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/DriveEspando"))
                {
                    DriveProcedure = item.Split(delimiterChars)[1];
                    // Drops the last character of the value, so "G:\ES\" becomes "G:\ES". An empty
                    // value makes Remove(-1) throw ArgumentOutOfRangeException, which ends in
                    // Main's catch.
                    DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length - 1);
                }
            }
            // Only these three are required. /NomeFileLog is not checked here, and on success it
            // is used as a path as given.
            if (PathFileAnagrafica == "" || FileOut == "" || DriveProcedure == "")
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("0");
                // The failure message goes to FileOut, which may itself be the missing parameter;
                // in that case WriteAllText throws and Main prints the error.
                lg.AppendLine("Mancano uno o più parametri");
                File.WriteAllText(FileOut,lg.ToString());
            }
            else
            {

                _DriveProcedure.DriveProcedure = DriveProcedure;
                // The first and third arguments are fixed, so only the source file path varies
                // between runs.
                var Result = _DriveProcedure.ImportAnagrafica("Kimport", PathFileAnagrafica, SDImport.TipoCodAna.ContribuenteI);
                if (Result.Esito == true)
                {
                    StringBuilder lgf = new StringBuilder();
                    // The legend and column headings are written only when at least one record
                    // came back. An empty result gives an empty log file and still a "1" in the
                    // out file.
                    if (Result.DatiSoggetto.Count > 0)
                    {
                        lgf.AppendLine("IMPORT DATI ANAGRAFICI eseguito il: " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss"));
                        lgf.AppendLine("Quadri:");
                        lgf.AppendLine("A = Anagrafica");
                        lgf.AppendLine("D = dati generali");
                        lgf.AppendLine("P = sede principale");
                        lgf.AppendLine("T = attività prevalente");
                        lgf.AppendLine("S = dati societari");
                        lgf.AppendLine("C = cariche/soci");
                        lgf.AppendLine("Z = partecipazioni");
                        lgf.AppendLine("----------------------------------------------------------------------------------------------------------------- ");
                        // The letters A D P T S C Z match the section legend above. X marks an
                        // insert and * an update, per the heading text.
                        lgf.AppendLine("Codice\tCodice Fiscale\tDenominazione\t  Quadri\t     X=ins Comunicazioni");
                        lgf.AppendLine("                                            A D P T S C Z  *=agg");
                        lgf.AppendLine("-----------------------------------------------------------------------------------------------------------------");
                    }
                    foreach (DatiSoggetto riga in Result.DatiSoggetto)
                    {
                        // Only records with Qua_Ana set get a line. Other records are left out of
                        // the log, though they count toward the header check above.
                        if (riga.Qua_Ana == true)
                        {
                            lgf.AppendLine("+-----------+-------------------------+-+-----------------------------------------+");
                            // Placeholders 0, 1, 3 and 4 are used. The code is left-aligned in 10
                            // characters and the fiscal code and name in 23 each; the error text
                            // is right-aligned in 28. For example code "123" pads to "123"
                            // followed by seven spaces.
                            lgf.AppendLine(string.Format("|{0,-10} | {1,-23} | {3,-23} | | {4,28}", riga.CodiceAna, riga.CodiceFiscale, riga.Tipo, riga.RagSoc, riga.Errore));
                        }
                    }
                    // The log is written before the out file, so a "1" in the out file means the
                    // log write already succeeded.
                    File.WriteAllText(FileLog, lgf.ToString());
                    StringBuilder lg1 = new StringBuilder();
                    lg1.AppendLine("1");
                    File.WriteAllText(FileOut, lg1.ToString());

                }
                // On failure no log file is written. The out file gets "0" and the library's
                // messages.
                if (Result.Esito == false)
                {
                    StringBuilder lgfe = new StringBuilder();
                    lgfe.AppendLine("0");
                    foreach (var row in Result.LogEsito)
                    {
                        lgfe.AppendLine(row);
                    }
                    File.WriteAllText(FileOut, lgfe.ToString());
                }
            }
        }

        public static void ImportImmobili(string[] Param)
        {
            // Imports buildings, land and their owners from four files that share one base name,
            // logs per property to /NomeFileLog, and reports 1 or 0 to /NomeFileOut.
            string FileNameImmobili = "";
            string FileOut = "";
            string FileLog = "";
            // Suffixes appended directly to the base name with no separator. Base "c:\temp\IMM"
            // gives "c:\temp\IMMfab", "c:\temp\IMMposfab", "c:\temp\IMMter" and
            // "c:\temp\IMMposter".
            string fab = "fab";
            string posfab = "posfab";
            string ter = "ter";
            string posterr = "poster";
            string DriveProcedure="";

            foreach (var item in Param)
            {
                if (item.Contains("/NomeFileImmobili"))
                {
                    FileNameImmobili = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/NomeFileOut"))
                {
                    FileOut = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/DriveEspando"))
                {
                    DriveProcedure = item.Split(delimiterChars)[1];
                    DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length -1);
                }
                if (item.Contains("/NomeFileLog"))
                {
                    FileLog = item.Split(delimiterChars)[1];
                }
            }
            // Only the base name and drive are required. /NomeFileOut and /NomeFileLog are used as
            // given in every branch.
            if (FileNameImmobili == "" || DriveProcedure == "")
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("0");
                lg.AppendLine("mancano alcuni parametri");
                File.WriteAllText(FileOut, lg.ToString());
            }
            else
            {
                _DriveProcedure.DriveProcedure = DriveProcedure;

                FileImportImmobili fileConst = new FileImportImmobili();
                // Each InfoFile carries only its name into the library. The same objects come back
                // through riimm.FileImport, where Errors is read on failure.
                FileImportImmobili.InfoFile fileFab = new FileImportImmobili.InfoFile()
                {
                    FileName = FileNameImmobili + fab
                };
                fileConst.FileNameFab = fileFab;

                FileImportImmobili.InfoFile PosfileFab = new FileImportImmobili.InfoFile()
                {
                    FileName = FileNameImmobili + posfab
                };
                fileConst.FileNamePosFab = PosfileFab;

                FileImportImmobili.InfoFile fileTer = new FileImportImmobili.InfoFile()
                {
                    FileName = FileNameImmobili+ter
                };
                fileConst.FileNameTer = fileTer;

                FileImportImmobili.InfoFile PosFileTer = new FileImportImmobili.InfoFile()
                {
                    FileName = FileNameImmobili+posterr
                };
                fileConst.FileNamePosTer = PosFileTer;

                RisultatoOperazioneImportImm riimm;

                // The second and fourth arguments are fixed at false and null, so every run uses
                // the same mode.
                riimm = _DriveProcedure.ImportImmobili("Kimport", false, fileConst, null);

                if (riimm.Esito == true)
                {
                    StringBuilder lg = new StringBuilder();
                    lg.AppendLine("IMPORT IMMOBILI             " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss"));
                    // Fabbricati and Terreni are keyed collections. Each entry prints its key,
                    // whether it was imported and its property code, then its messages (DatiVar)
                    // and, for each owner in DatiPos, the owner's name, fiscal code and messages.
                    foreach (var rigaFab in riimm.Fabbricati)
                    {
                        lg.AppendLine("");
                        lg.AppendLine("Fabbricato n° " + rigaFab.Key + "                                            Importato: " + rigaFab.Value.Importato + " Cod.immobile: " + rigaFab.Value.IdImmobile);
                        foreach (var rowaFabb in rigaFab.Value.DatiVar)
                        {
                            lg.AppendLine(" - " + rowaFabb.Messaggio);
                        }
                        foreach (var rp in rigaFab.Value.DatiPos)
                        {
                            lg.AppendLine("Proprietario " + rp.Value.DescrSoggetto + " " + rp.Value.CodFiscale);
                            foreach (var rpr in rp.Value.DatiVar)
                            {
                                lg.AppendLine("- " + rpr.Messaggio);
                            }
                        }
                    }

                    // Land entries use the same layout as buildings, so both parts of the log read
                    // alike.
                    foreach (var rigaTer in riimm.Terreni)
                    {
                        lg.AppendLine("");
                        lg.AppendLine("Terreno n° " + rigaTer.Key + "                                            Importato: " + rigaTer.Value.Importato + " Cod.immobile: " + rigaTer.Value.IdImmobile);
                        foreach (var rowaTer in rigaTer.Value.DatiVar)
                        {
                            lg.AppendLine(" - " + rowaTer.Messaggio);
                        }
                        foreach (var rt in rigaTer.Value.DatiPos)
                        {
                            lg.AppendLine("Proprietario " + rt.Value.DescrSoggetto + " " + rt.Value.CodFiscale);
                            foreach (var rtr in rt.Value.DatiVar)
                            {
                                lg.AppendLine("- " + rtr.Messaggio);
                            }
                        }
                    }

                    // As in ImportAnagrafica, the log is written before the "1" out file.
                    File.WriteAllText(FileLog, lg.ToString());

                    StringBuilder lgf = new StringBuilder();
                    lgf.AppendLine("1");
                    File.WriteAllText(FileOut, lgf.ToString());
                }
                // On failure the error report goes to FileOut, not to the log. It starts with "0"
                // and a header, followed by one section for each file whose Errors list is not
                // null.
                if (riimm.Esito == false)
                {
                    StringBuilder lg = new StringBuilder();
                    lg.AppendLine("0");
                    lg.AppendLine("CONTROLLO CORRETTEZZA FILES IMPORT           " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss"));
                    lg.AppendLine("|-------|-------------------------------------------------------------------------------------------------------|");
                    lg.AppendLine("|N. riga| Anomalia riscontrata |");
                    lg.AppendLine("|-------|-------------------------------------------------------------------------------------------------------|");
                    // A null Errors list means no section; an empty but non-null list still prints
                    // the section title with no rows.
                    if (riimm.FileImport.FileNameFab.Errors !=null )
                    {
                        lg.AppendLine("Fabbricati");
                        foreach (var err in riimm.FileImport.FileNameFab.Errors)
                        {
                            lg.AppendLine(err);
                        }
                    }
                    if (riimm.FileImport.FileNamePosFab.Errors != null)
                    {
                        lg.AppendLine("Proprietari Fabbricati");
                        foreach (var err in riimm.FileImport.FileNamePosFab.Errors)
                        {
                            lg.AppendLine(err);
                        }
                    }
                    if (riimm.FileImport.FileNameTer.Errors != null)
                    {
                        lg.AppendLine("Terreni");
                        foreach (var err in riimm.FileImport.FileNameTer.Errors)
                        {
                            lg.AppendLine(err);
                        }
                    }
                    if (riimm.FileImport.FileNamePosTer.Errors != null)
                    {
                        lg.AppendLine("Proprietari Terreni");
                        foreach (var err in riimm.FileImport.FileNamePosTer.Errors)
                        {
                            lg.AppendLine(err);
                        }
                    }
                    File.WriteAllText(FileOut, lg.ToString());
                }

            }
        }


        /* ESEMPIO RICHIMAMO DEl prog
        /ImportTelematico /NomeFileTelematico="c:\temp\Import\DATI.TXT" /TipoFileTelematico=327 /NomeFileOut="c:\temp\Import\OUT.TXT" /NomeFileLog="c:\temp\Import\LOG.TXT" /DriveEspando="G:\ES\"*/


        public static void ImportTelematico(string[] Param)
        {
            // Imports one data file of the type given by /TipoFileTelematico. On success it writes
            // "1" to /NomeFileOut and a framed log to /NomeFileLog; on failure it writes "0", the
            // arguments and the messages to /NomeFileOut.
            string FileNameTelematico = "";
            string TipoFile = "";
            string FileOut = "";
            string FileLog = "";
            string DriveProcedure = "";
            foreach (var item in Param)
            {
                if (item.Contains("/NomeFileTelematico"))
                {
                    FileNameTelematico = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/TipoFileTelematico"))
                {
                    TipoFile = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/NomeFileOut"))
                {
                    FileOut = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/DriveEspando"))
                {
                    DriveProcedure = item.Split(delimiterChars)[1];
                    DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length - 1);
                }
                if (item.Contains("/NomeFileLog"))
                {
                    FileLog = item.Split(delimiterChars)[1];
                }
            }
            // FileOut is not among the required values, though every branch writes to it.
            if (FileNameTelematico == "" || TipoFile == "" || DriveProcedure == "")
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("0");
                lg.AppendLine("mancano dei parametri");
                File.WriteAllText(FileOut, lg.ToString());
            }
            else
            {
                _DriveProcedure.DriveProcedure = DriveProcedure;

                // The third argument is always an empty string here.
                var Result = _DriveProcedure.ImportTelematico(TipoFile, FileNameTelematico, "");

                if (Result.Esito == true)
                {
                    StringBuilder lg = new StringBuilder();
                    // Here the out file is written before the log, the reverse of the other import
                    // handlers.
                    lg.AppendLine("1");
                    File.WriteAllText(FileOut, lg.ToString());
                    StringBuilder lgf = new StringBuilder();
                    lgf.AppendLine("");
                    lgf.AppendLine("");
                    lgf.AppendLine("*-----------------------------*");
                    lgf.AppendLine(" LOG ESITO TRASCO TELEMATICO  ");
                    lgf.AppendLine("*-----------------------------*");

                    foreach (var item in Result.LogEsito)
                    {
                        lgf.AppendLine(item);
                    }
                    File.WriteAllText(FileLog, lgf.ToString());
                }
                if (Result.Esito == false)
                {
                    StringBuilder lg = new StringBuilder();
                    lg.AppendLine("0");
                    // Echoes every command-line argument, including the command name, before the
                    // library messages, so the failure file shows the exact call that failed.
                    foreach (var item in Param)
                    {
                        lg.AppendLine(item);
                    }
                    foreach (var item in Result.LogEsito)
                    {
                        lg.AppendLine(item);
                    }
                    File.WriteAllText(FileOut, lg.ToString());
                }
            }
        }
        /* ESEMPIO RICHIMAMO DEl prog
        /ImportDaPathTelematico /NomeFileTelematico="c:\temp\Import" /TipoFileTelematico=327 /NomeFileOut="c:\temp\Import\OUT.TXT" /NomeFileLog="c:\temp\Import\LOG.TXT" /DriveEspando="G:\ES\="*/

        public static void ImportDaPathTelematico(string[] Param)
        {
            // Same as ImportTelematico, but /NomeFileTelematico names a directory and every file
            // directly inside it is imported in turn, each with its own result files.
            string FileNameTelematico = "";
            string TipoFile = "";
            string FileOut = "";
            string FileLog = "";
            string DriveProcedure = "";
            foreach (var item in Param)
            {
                if (item.Contains("/NomeFileTelematico"))
                {
                    FileNameTelematico = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/TipoFileTelematico"))
                {
                    TipoFile = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/NomeFileOut"))
                {
                    FileOut = item.Split(delimiterChars)[1];
                }
                if (item.Contains("/DriveEspando"))
                {
                    DriveProcedure = item.Split(delimiterChars)[1];
                    DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length - 1);
                }
                if (item.Contains("/NomeFileLog"))
                {
                    FileLog = item.Split(delimiterChars)[1];
                }
            }
            // In this branch FileOut still holds the /NomeFileOut value. That is the only place it
            // is used, since the loop below replaces it.
            if (FileNameTelematico == "" || TipoFile == "" || DriveProcedure == "")
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("0");
                lg.AppendLine("mancano dei parametri");
                File.WriteAllText(FileOut, lg.ToString());
            }
            else
            {
                _DriveProcedure.DriveProcedure = DriveProcedure;

                // Progress goes to the console as well, because per-file results are spread across
                // many files.
                Console.WriteLine("Drive: " + DriveProcedure + "  ");
                // GetFiles lists only the top level and is read once before the loop. Result files
                // created during the loop are therefore not imported in the same run.
                DirectoryInfo dir = new DirectoryInfo(FileNameTelematico);
                FileInfo[] filesFind = dir.GetFiles();
                foreach (var file in filesFind)
                {
                    Console.WriteLine("Name: " + file.FullName + "  ");

                    // Each file is imported on its own, and a failure on one does not stop the
                    // loop. An exception, however, ends the loop and goes to Main's catch.
                    var Result = _DriveProcedure.ImportTelematico(TipoFile, file.FullName, "");
                    // Result paths are derived from each input. "c:\temp\Import\A.TXT" gives
                    // "c:\temp\Import\A.TXT.log" and "c:\temp\Import\A.TXT_out.log", next to the
                    // source, so the /NomeFileOut and /NomeFileLog values are not used for
                    // results.
                    FileLog= file.FullName+".log";
                    FileOut = file.FullName + "_out.log";

                    if (Result.Esito == true)
                    {
                        StringBuilder lg = new StringBuilder();
                        lg.AppendLine("1");
                        File.WriteAllText(FileOut, lg.ToString());
                        StringBuilder lgf = new StringBuilder();
                        lgf.AppendLine("");
                        lgf.AppendLine("");
                        lgf.AppendLine("*-----------------------------*");
                        lgf.AppendLine(" LOG ESITO TRASCO TELEMATICO  ");
                        lgf.AppendLine("*-----------------------------*");

                        foreach (var item in Result.LogEsito)
                        {
                            lgf.AppendLine(item);
                        }
                        File.WriteAllText(FileLog, lgf.ToString());
                    }
                    if (Result.Esito == false)
                    {
                        StringBuilder lg = new StringBuilder();
                        lg.AppendLine("0");
                        // Failure output repeats the full argument list for each failed file,
                        // followed by that file's messages.
                        foreach (var item in Param)
                        {
                            lg.AppendLine(item);
                        }
                        foreach (var item in Result.LogEsito)
                        {
                            lg.AppendLine(item);
                        }
                        File.WriteAllText(FileOut, lg.ToString());
                    }
                }






            }
        }
        /// <summary>
        /// Returns the first drive the library reports, without setting DriveProcedure first. An
        /// empty list makes index 0 throw ArgumentOutOfRangeException.
        /// </summary>
        public static string DriveEspando()
        {
            return _DriveProcedure.RetDriveITSProcedure().ElencoDrive[0];
        }

        /// <summary>
        /// Deletes the database through the library and writes "1" or "0" plus the messages to
        /// /NomeFileLog. There is no out file for this command.
        /// </summary>
        public static void CancellaDB(string[] Param)
        {
            string FileLog = "";
            string DriveProcedure = "";
            foreach (var item in Param)
                {
                    if (item.Contains("/DriveEspando"))
                    {
                        DriveProcedure = item.Split(delimiterChars)[1];
                        DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length - 1);
                    }
                    if (item.Contains("/NomeFileLog"))
                    {
                        FileLog = item.Split(delimiterChars)[1];
                    }
                }

                // No required-parameter check. Without /DriveEspando the empty string is assigned
                // and the call still runs.
                _DriveProcedure.DriveProcedure = DriveProcedure;

              
                var Result = _DriveProcedure.CancellaDatabase();

                if (Result.Esito == false)
                {
                    StringBuilder lg = new StringBuilder();
                    lg.AppendLine("0");
                    foreach (var item in Result.LogEsito)
                    {
                        lg.AppendLine(item);
                    }
                    // Both outcomes write to FileLog. When /NomeFileLog is missing, the path is
                    // empty and WriteAllText throws, which Main prints to the console.
                    File.WriteAllText(FileLog, lg.ToString());
                }
                if (Result.Esito == true)
                {
                    StringBuilder lg = new StringBuilder();
                    lg.AppendLine("1");
                    foreach (var item in Result.LogEsito)
                    {
                        lg.AppendLine(item);
                    }
                    File.WriteAllText(FileLog, lg.ToString());
                }
            }

            /// <summary>
            /// Mirror of CancellaDB for database creation: the same parameters, no validation, and
            /// "1" or "0" plus the messages written to /NomeFileLog.
            /// </summary>
            public static void CreaDB(string[] Param)
        {
            string FileLog = "";
            string DriveProcedure = "";
            foreach (var item in Param)
            {
                if (item.Contains("/DriveEspando"))
                {
                    DriveProcedure = item.Split(delimiterChars)[1];
                    DriveProcedure = DriveProcedure.Remove(DriveProcedure.Length - 1);
                }
                if (item.Contains("/NomeFileLog"))
                {
                    FileLog = item.Split(delimiterChars)[1];
                }
            }
            
            _DriveProcedure.DriveProcedure = DriveProcedure;

           
            // Each handler calls the library once per run, except the directory import, which
            // calls it once per file.
            var Result = _DriveProcedure.CreaDatabase();

            if (Result.Esito == false)
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("0");
                foreach (var item in Result.LogEsito)
                {
                    lg.AppendLine(item);
                }
                File.WriteAllText(FileLog, lg.ToString());
            }
            if (Result.Esito == true)
            {
                StringBuilder lg = new StringBuilder();
                lg.AppendLine("1");
                foreach (var item in Result.LogEsito)
                {
                    lg.AppendLine(item);
                }
                File.WriteAllText(FileLog, lg.ToString());
            }
        }
        /// <summary>
        /// Entry point. With no arguments, or an unknown first argument, it does nothing and exits
        /// without writing any file.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                if (args.Count() > 0)
                {
                    // Only args[0] selects the command. The whole array, including args[0], is
                    // passed on, and the handlers search it for their /Name=value pairs.
                    switch (args[0])
                    {
                        case "/RetDriveITSProc":
                                    DEspando(args);
                                    break;
                        case "/ImportAnagrafica":
                                    ImportAnagrafica(args);
                                    break;
                        case "/ImportTelematico":
                                    ImportTelematico(args);
                                    break;
                        case "/ImportImmobili":
                                    ImportImmobili(args);
                                    break;
                        case "/ImportDaPathTelematico":
                                     ImportDaPathTelematico(args);
                                    break;
                        case "/CancellaDatabase":
                                    CancellaDB(args);
                                    break;
                        case "/CreaDatabase":
                            CreaDB(args);
                            break;


                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed. The exit code stays the same and no out file is
                // written, so the out file is absent rather than holding "0".
                Console.WriteLine("Errore : " + ex.Message);
            }
        }
    }
}
