/*
 * Keeps a small database of four semicolon-separated text tables in a DB folder under
 * DriveProcedure, and imports subjects, properties with their owners, and declaration files into
 * it. Each public operation except the drive search starts with the ControllaDrive,
 * ControllaDatabase, ControllaFile chain, which adds at most one message and passes only while the
 * result log is empty. Imports then load whole tables with LeggiTabella into lists of string
 * arrays. They match or add rows in memory through TrovaSoggetto and NuovoCodice, and rewrite the
 * touched tables with ScriviTabella at the end. When the checks or the input validation fail, the
 * method returns before any table is written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Its.SDImport.Base.Serv_UtilitySD
{
    public class SDImport
    {
        public enum TipoCodAna { ContribuenteI }

        /// <summary>
        /// Table file names that CreaDatabase creates; the other methods read and write them by
        /// these literal names.
        /// </summary>
        static string[] Tabelle = { "Soggetti.txt", "Immobili.txt", "Possessi.txt", "Dichiarazioni.txt" };

        /// <summary>
        /// Folder under which CartellaDB places DB; left empty, it makes every public operation
        /// except RetDriveITSProcedure stop in ControllaDrive.
        /// </summary>
        public string DriveProcedure { get; set; } = "";

        string CartellaDB
        {
            get { return Path.Combine(DriveProcedure, "DB"); }
        }

        /// <summary>
        /// Looks for an ES folder at the root of every drive and returns each one found with a
        /// trailing separator; Esito is true when at least one exists.
        /// </summary>
        public RisultatoOperazioneDrive RetDriveITSProcedure()
        {
            var Result = new RisultatoOperazioneDrive();
            foreach (var drive in DriveInfo.GetDrives())
            {
                string cartella = Path.Combine(drive.RootDirectory.FullName, "ES") + Path.DirectorySeparatorChar;
                if (Directory.Exists(cartella))
                {
                    Result.ElencoDrive.Add(cartella);
                    Result.LogEsito.Add("Procedura trovata in " + cartella);
                }
            }
            Result.Esito = Result.ElencoDrive.Count > 0;
            if (Result.Esito == false)
                Result.LogEsito.Add("Procedura ITS non trovata");
            return Result;
        }

        public RisultatoOperazione CreaDatabase()
        {
            var Result = new RisultatoOperazione();
            if (ControllaDrive(Result) == false)
                return Result;
            // An existing DB folder is reported with Esito left false, so existing tables are
            // never reset to empty.
            if (Directory.Exists(CartellaDB))
            {
                Result.LogEsito.Add("Database già presente in " + CartellaDB);
                return Result;
            }
            Directory.CreateDirectory(CartellaDB);
            foreach (var tabella in Tabelle)
                File.WriteAllText(Path.Combine(CartellaDB, tabella), "");
            Result.Esito = true;
            Result.LogEsito.Add("Database creato in " + CartellaDB);
            return Result;
        }

        public RisultatoOperazione CancellaDatabase()
        {
            var Result = new RisultatoOperazione();
            if (ControllaDatabase(Result) == false)
                return Result;
            // Deletes the folder recursively, table files included.
            Directory.Delete(CartellaDB, true);
            Result.Esito = true;
            Result.LogEsito.Add("Database cancellato: " + CartellaDB);
            return Result;
        }

        /// <summary>
        /// Reads one subject per line as fiscal code;name, adds unknown codes to Soggetti.txt and
        /// renames known ones, and reports every non-blank line in DatiSoggetto. Row problems do
        /// not stop the import: once the database and file checks pass, Esito becomes true and the
        /// table is written.
        /// </summary>
        public RisultatoOperazioneImportAna ImportAnagrafica(string Utente, string PathFile, TipoCodAna Tipo)
        {
            var Result = new RisultatoOperazioneImportAna();
            if (ControllaFile(Result, PathFile) == false)
                return Result;
            var soggetti = LeggiTabella("Soggetti.txt");
            string[] righe = File.ReadAllLines(PathFile);
            for (int i = 0; i < righe.Length; i++)
            {
                // Blank lines are skipped but still counted, so a reported row number matches the
                // file line.
                if (righe[i].Trim() == "")
                    continue;
                string[] campi = Campi(righe[i]);
                // Split always yields at least one field, so campi[0] exists; the name is read
                // only when a second field is present.
                var dati = new DatiSoggetto() { Tipo = Tipo, CodiceFiscale = campi[0], RagSoc = campi.Length > 1 ? campi[1] : "" };
                // Rows without exactly two non-empty fields are reported and kept out of the
                // table; a line such as X; gives two fields with an empty name.
                if (campi.Length != 2 || campi[0] == "" || campi[1] == "")
                    dati.Errore = "Riga " + (i + 1) + ": codice fiscale o denominazione mancante";
                else
                {
                    bool inserito;
                    // An existing subject with this fiscal code keeps its code but takes the new
                    // name and user; otherwise it is added with the next free code.
                    string[] soggetto = TrovaSoggetto(soggetti, campi[0], campi[1], Utente, out inserito);
                    soggetto[2] = campi[1];
                    soggetto[3] = Utente;
                    dati.CodiceAna = int.Parse(soggetto[0], CultureInfo.InvariantCulture);
                    dati.Qua_Ana = true;
                    // Accepts 16 letters or digits, or 11 digits; a code failing this is still
                    // saved and only flagged in the report.
                    if (Regex.IsMatch(campi[0], "^([A-Za-z0-9]{16}|[0-9]{11})$") == false)
                        dati.Errore = "Codice fiscale formalmente errato";
                }
                Result.DatiSoggetto.Add(dati);
            }
            ScriviTabella("Soggetti.txt", soggetti);
            Result.Esito = true;
            return Result;
        }

        /// <summary>
        /// Validates all four input files before touching the database, then merges fab rows as
        /// type F and ter rows as type T into Immobili.txt, and their owners into Soggetti.txt and
        /// Possessi.txt.
        /// </summary>
        public RisultatoOperazioneImportImm ImportImmobili(string Utente, bool Opzione, FileImportImmobili FileImport, List<string> Elenco)
        {
            var Result = new RisultatoOperazioneImportImm() { FileImport = FileImport };
            if (ControllaDatabase(Result) == false)
                return Result;
            string[] tipi = { "F", "T" };
            // Index 0 pairs the fab files with type F and Result.Fabbricati, index 1 the ter files
            // with type T and Result.Terreni. Owner files are read after their property files
            // because each owner row must name a property number found there.
            var elenchi = new[] { LeggiImmobili(FileImport.FileNameFab), LeggiImmobili(FileImport.FileNameTer) };
            var possessori = new[] { LeggiPossessori(FileImport.FileNamePosFab, elenchi[0]), LeggiPossessori(FileImport.FileNamePosTer, elenchi[1]) };
            var risultati = new[] { Result.Fabbricati, Result.Terreni };
            // Errors stays null on a clean file, so any non-null list means a rejected file;
            // returning here keeps Esito false and leaves every file's errors in
            // Result.FileImport.
            if (FileImport.FileNameFab.Errors != null || FileImport.FileNamePosFab.Errors != null || FileImport.FileNameTer.Errors != null || FileImport.FileNamePosTer.Errors != null)
                return Result;
            var soggetti = LeggiTabella("Soggetti.txt");
            var immobili = LeggiTabella("Immobili.txt");
            var possessi = LeggiTabella("Possessi.txt");
            for (int t = 0; t < tipi.Length; t++)
            {
                foreach (var immobile in elenchi[t])
                {
                    string[] campi = immobile.Value;
                    // The value was checked numeric in LeggiImmobili, so Value is present; decimal
                    // keeps the written scale, so 500.50 is stored as 500.50.
                    string rendita = Numero(campi[4]).Value.ToString(CultureInfo.InvariantCulture);
                    var dati = new DatiImmobile();
                    // A stored property is identified by its type and the three fields after the
                    // number, not by the file number, which only ties owner rows to property rows
                    // within one import.
                    string[] riga = immobili.FirstOrDefault(r => r[1] == tipi[t] && r[2] == campi[1] && r[3] == campi[2] && r[4] == campi[3]);
                    if (riga == null)
                    {
                        // Property codes come from one sequence for both types: after two F rows,
                        // the first T row gets code 3.
                        riga = new string[] { NuovoCodice(immobili).ToString(CultureInfo.InvariantCulture), tipi[t], campi[1], campi[2], campi[3], rendita, Utente };
                        immobili.Add(riga);
                        Messaggio(dati.DatiVar, "Immobile inserito");
                        dati.Importato = true;
                    }
                    else if (Numero(riga[5]) != Numero(rendita))
                    {
                        // Values are compared as numbers, so 320 and 320.0 count as equal; when
                        // they differ, as 500 and 510.5 do, the change is logged and the new text
                        // replaces the stored one.
                        Messaggio(dati.DatiVar, "Rendita variata da " + riga[5] + " a " + rendita);
                        riga[5] = rendita;
                        riga[6] = Utente;
                        dati.Importato = true;
                    }
                    else
                        Messaggio(dati.DatiVar, "Nessuna variazione");
                    dati.IdImmobile = int.Parse(riga[0], CultureInfo.InvariantCulture);
                    // Owner rows are matched by their property number; the parse cannot fail here,
                    // because a row with a bad number already stopped the import at the error
                    // check.
                    foreach (var possessore in possessori[t].Where(p => int.Parse(p[0], CultureInfo.InvariantCulture) == immobile.Key))
                        ImportaPossessore(dati, possessore, soggetti, possessi, Utente);
                    // Keys are unique within each type because LeggiImmobili rejects repeated
                    // numbers.
                    risultati[t].Add(immobile.Key, dati);
                }
            }
            // All three tables are rewritten together, including subjects that owner rows added.
            ScriviTabella("Soggetti.txt", soggetti);
            ScriviTabella("Immobili.txt", immobili);
            ScriviTabella("Possessi.txt", possessi);
            Result.Esito = true;
            return Result;
        }

        /// <summary>
        /// Checks that the file starts with an A record and ends with a Z record, and that every B
        /// record between them carries a fiscal code; any such message stops the import before a
        /// table is read. Each B record then adds a row to Dichiarazioni.txt with TipoFile, the
        /// subject code, the bare file name and the user, adding unknown subjects to Soggetti.txt.
        /// </summary>
        public RisultatoOperazione ImportTelematico(string TipoFile, string NomeFile, string Utente)
        {
            var Result = new RisultatoOperazione();
            if (ControllaFile(Result, NomeFile) == false)
                return Result;
            string[] record = File.ReadAllLines(NomeFile);
            if (record.Length == 0 || record[0].StartsWith("A") == false)
                Result.LogEsito.Add("Record 1: manca il record di testa A");
            // A one-line file always gets this message, since one record cannot be both head and
            // tail; an empty file gets only the head message.
            if (record.Length > 0 && (record.Length == 1 || record[record.Length - 1].StartsWith("Z") == false))
                Result.LogEsito.Add("Record " + record.Length + ": manca il record di coda Z");
            var dichiarazioni = new List<int>();
            // Only records strictly between the first and the last are scanned, so a B in first or
            // last place is not imported; records of other types are ignored.
            for (int i = 1; i < record.Length - 1; i++)
            {
                if (record[i].StartsWith("B") == false)
                    continue;
                if (CodiceFiscaleB(record[i]) == "")
                    Result.LogEsito.Add("Record " + (i + 1) + ": codice fiscale mancante");
                dichiarazioni.Add(i);
            }
            if (Result.LogEsito.Count > 0)
                return Result;
            var soggetti = LeggiTabella("Soggetti.txt");
            var righe = LeggiTabella("Dichiarazioni.txt");
            foreach (int i in dichiarazioni)
            {
                string codiceFiscale = CodiceFiscaleB(record[i]);
                // The name is whatever follows the fiscal-code characters, from index 17 on.
                string denominazione = record[i].Length > 17 ? record[i].Substring(17).Trim() : "";
                bool inserito;
                // Matching is by fiscal code only, so an existing subject keeps its stored name.
                string[] soggetto = TrovaSoggetto(soggetti, codiceFiscale, denominazione, Utente, out inserito);
                righe.Add(new string[] { TipoFile, soggetto[0], Path.GetFileName(NomeFile), Utente });
                Result.LogEsito.Add("Record " + (i + 1) + ": " + codiceFiscale + " " + denominazione + " importato, soggetto " + soggetto[0]);
            }
            ScriviTabella("Soggetti.txt", soggetti);
            ScriviTabella("Dichiarazioni.txt", righe);
            Result.Esito = true;
            return Result;
        }

        /// <summary>
        /// Each check in this chain adds at most one message and reports success only while the log
        /// is still empty, so it must run on a fresh result.
        /// </summary>
        bool ControllaDrive(RisultatoOperazione Result)
        {
            if (string.IsNullOrEmpty(DriveProcedure))
                Result.LogEsito.Add("Drive della procedura non indicato");
            return Result.LogEsito.Count == 0;
        }

        bool ControllaDatabase(RisultatoOperazione Result)
        {
            // The folder test runs only after the drive check passed, so a missing drive gives one
            // message, not two.
            if (ControllaDrive(Result) && Directory.Exists(CartellaDB) == false)
                Result.LogEsito.Add("Database non presente in " + CartellaDB);
            return Result.LogEsito.Count == 0;
        }

        bool ControllaFile(RisultatoOperazione Result, string PathFile)
        {
            if (ControllaDatabase(Result) && File.Exists(PathFile) == false)
                Result.LogEsito.Add("File non trovato: " + PathFile);
            return Result.LogEsito.Count == 0;
        }

        // Passa a Controlla, nell'ordine del file, ogni riga con il numero di campi atteso; gli errori vanno negli Errors del file.
        static void LeggiRighe(FileImportImmobili.InfoFile Info, int NumeroCampi, Action<int, string[]> Controlla)
        {
            // A missing file is one error at row 0, and none of its rows are checked.
            if (File.Exists(Info.FileName) == false)
            {
                Errore(Info, 0, "File non trovato: " + Info.FileName);
                return;
            }
            string[] testo = File.ReadAllLines(Info.FileName);
            for (int i = 0; i < testo.Length; i++)
            {
                // Blank lines are skipped; reported numbers stay the 1-based line numbers of the
                // file.
                if (testo[i].Trim() == "")
                    continue;
                string[] campi = Campi(testo[i]);
                // A row with the wrong field count gets only this error and skips the field
                // checks.
                if (campi.Length != NumeroCampi)
                    Errore(Info, i + 1, "Numero di campi errato");
                else
                    Controlla(i + 1, campi);
            }
        }

        // Gli immobili del file fab o ter, per Numero, nell'ordine del file.
        static Dictionary<int, string[]> LeggiImmobili(FileImportImmobili.InfoFile Info)
        {
            var immobili = new Dictionary<int, string[]>();
            LeggiRighe(Info, 5, (riga, campi) =>
            {
                int numero;
                // A row with a valid, new number is stored even when its later checks fail; those
                // failures still stop the whole import. For example, 2;10;;;abc is stored under 2
                // and reported twice, so a later row numbered 2 is reported as repeated.
                if (int.TryParse(campi[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out numero) == false)
                    Errore(Info, riga, "Numero immobile non valido");
                else if (immobili.ContainsKey(numero))
                    Errore(Info, riga, "Numero immobile ripetuto");
                else
                    immobili.Add(numero, campi);
                // These checks run even when the number was rejected, so one row can yield several
                // errors.
                if (campi[1] == "" || campi[2] == "")
                    Errore(Info, riga, "Foglio o particella mancante");
                if (Numero(campi[4]) == null)
                    Errore(Info, riga, "Rendita non numerica");
            });
            return immobili;
        }

        /// <summary>
        /// Returns the owner rows in file order, rejected ones included, since their errors alone
        /// stop the import. With a missing property file the dictionary is empty, and every row is
        /// reported as not present.
        /// </summary>
        static List<string[]> LeggiPossessori(FileImportImmobili.InfoFile Info, Dictionary<int, string[]> Immobili)
        {
            var possessori = new List<string[]>();
            LeggiRighe(Info, 4, (riga, campi) =>
            {
                int numero;
                if (int.TryParse(campi[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out numero) == false)
                    Errore(Info, riga, "Numero immobile non valido");
                else if (Immobili.ContainsKey(numero) == false)
                    Errore(Info, riga, "Immobile " + numero + " non presente nel file degli immobili");
                if (campi[1] == "" || campi[2] == "")
                    Errore(Info, riga, "Codice fiscale o denominazione mancante");
                if (Numero(campi[3]) == null)
                    Errore(Info, riga, "Quota non numerica");
                possessori.Add(campi);
            });
            return possessori;
        }

        /// <summary>
        /// Records one owner of a property: finds or adds the subject, then adds a possession row
        /// or updates its share. Possession rows of the property that the file no longer lists are
        /// left untouched.
        /// </summary>
        static void ImportaPossessore(DatiImmobile Dati, string[] Campi, List<string[]> Soggetti, List<string[]> Possessi, string Utente)
        {
            var possessore = new DatiPossessore() { CodFiscale = Campi[1], DescrSoggetto = Campi[2] };
            bool inserito;
            string[] soggetto = TrovaSoggetto(Soggetti, Campi[1], Campi[2], Utente, out inserito);
            if (inserito)
                Messaggio(possessore.DatiVar, "Soggetto inserito in anagrafica con codice " + soggetto[0]);
            string quota = Numero(Campi[3]).Value.ToString(CultureInfo.InvariantCulture);
            string idImmobile = Dati.IdImmobile.ToString(CultureInfo.InvariantCulture);
            // A possession is identified by property code and subject code; an unchanged share
            // adds no message.
            string[] possesso = Possessi.FirstOrDefault(p => p[0] == idImmobile && p[1] == soggetto[0]);
            if (possesso == null)
            {
                Possessi.Add(new string[] { idImmobile, soggetto[0], quota, Utente });
                Messaggio(possessore.DatiVar, "Possesso inserito con quota " + quota);
            }
            else if (Numero(possesso[2]) != Numero(quota))
            {
                Messaggio(possessore.DatiVar, "Quota variata da " + possesso[2] + " a " + quota);
                possesso[2] = quota;
                possesso[3] = Utente;
            }
            // Keyed by fiscal code, so a code repeated for the same property replaces the earlier
            // report entry, while the table row found above takes the later share.
            Dati.DatiPos[Campi[1]] = possessore;
        }

        // Il soggetto con quel codice fiscale; se manca, inserito con un nuovo CodiceAna.
        static string[] TrovaSoggetto(List<string[]> Soggetti, string CodiceFiscale, string Denominazione, string Utente, out bool Inserito)
        {
            // Subjects are matched on the fiscal-code column only; the returned array is the
            // list's own row, so callers that change it change the table that is written back.
            string[] soggetto = Soggetti.FirstOrDefault(s => s[1] == CodiceFiscale);
            Inserito = soggetto == null;
            if (Inserito)
            {
                soggetto = new string[] { NuovoCodice(Soggetti).ToString(CultureInfo.InvariantCulture), CodiceFiscale, Denominazione, Utente };
                Soggetti.Add(soggetto);
            }
            return soggetto;
        }

        static int NuovoCodice(List<string[]> Righe)
        {
            // The next code is the largest first-column value plus one, so gaps are not filled:
            // codes 1 and 4 give 5, and an empty table gives 1.
            return Righe.Count == 0 ? 1 : Righe.Max(r => int.Parse(r[0], CultureInfo.InvariantCulture)) + 1;
        }

        List<string[]> LeggiTabella(string Tabella)
        {
            // Reads the whole file, drops empty lines and splits on ';' without trimming, so each
            // row is an array indexed by column.
            return File.ReadAllLines(Path.Combine(CartellaDB, Tabella)).Where(r => r != "").Select(r => r.Split(';')).ToList();
        }

        void ScriviTabella(string Tabella, List<string[]> Righe)
        {
            // Rewrites the whole file with the rows in list order, columns joined with ';'.
            File.WriteAllLines(Path.Combine(CartellaDB, Tabella), Righe.Select(r => string.Join(";", r)));
        }

        static string[] Campi(string Riga)
        {
            // Input fields are trimmed, unlike table fields.
            return Riga.Split(';').Select(c => c.Trim()).ToArray();
        }

        static decimal? Numero(string Testo)
        {
            decimal valore;
            // Accepts only digits with an optional decimal point under invariant culture: 500.50
            // parses, while 1,5, -3 or a blank give null.
            if (decimal.TryParse(Testo, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out valore))
                return valore;
            return null;
        }

        static string CodiceFiscaleB(string Record)
        {
            // Takes up to 16 characters after the record letter, trimmed; a record shorter than
            // two characters gives an empty code, as does "B" followed only by spaces.
            return Record.Length > 1 ? Record.Substring(1, Math.Min(16, Record.Length - 1)).Trim() : "";
        }

        static void Messaggio(List<DatiVariazione> DatiVar, string Testo)
        {
            DatiVar.Add(new DatiVariazione() { Messaggio = Testo });
        }

        static void Errore(FileImportImmobili.InfoFile Info, int Riga, string Testo)
        {
            if (Info.Errors == null)
                Info.Errors = new List<string>();
            // Row numbers are right-aligned in seven characters, so row 3 appears as |      3|
            // followed by the text.
            Info.Errors.Add(string.Format("|{0,7}| {1}", Riga, Testo));
        }
    }
}
