/*
 * Runs Program's entry points with command-line argument arrays against a fresh temporary folder,
 * and checks the out and log files they write as well as the table files under ES/DB. Each test
 * gets its folder from the field initializer, Dispose deletes it, and CreaDB sets up empty tables
 * where a test needs them. AssertEsito checks the outcome flag on the first line of a file, and
 * Righe flattens the remaining lines so that whole reports compare as single strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ConsoleApplication5;
using Xunit;

namespace ConsoleApplication5.Tests
{
    // Program tiene un solo SDImport statico: i test stanno in una sola classe, che xunit esegue in sequenza.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        string cartella = Directory.CreateTempSubdirectory("trasco").FullName;

        public void Dispose()
        {
            Directory.Delete(cartella, true);
        }

        string Percorso(string nome)
        {
            return Path.Combine(cartella, nome);
        }

        string Scrivi(string nome, string testo)
        {
            File.WriteAllText(Percorso(nome), testo);
            return Percorso(nome);
        }

        string CartellaDB
        {
            // The tests expect the database in ES/DB under the temporary folder, the same ES
            // folder passed as DriveEspando.
            get { return Path.Combine(cartella, "ES", "DB"); }
        }

        string[] Tabella(string nome)
        {
            return File.ReadAllLines(Path.Combine(CartellaDB, nome));
        }

        // Gli argomenti come Main li passa: il lavoro, i suoi parametri, OUT, LOG e la cartella della procedura con un carattere in più.
        string[] Argomenti(string lavoro, params string[] parametri)
        {
            return new[] { lavoro }.Concat(parametri).Concat(new[] { "/NomeFileOut=" + Percorso("out.txt"), "/NomeFileLog=" + Percorso("log.txt"), "/DriveEspando=" + Path.Combine(cartella, "ES") + "/" }).ToArray();
        }

        void CreaDB()
        {
            Program.CreaDB(Argomenti("/CreaDatabase"));
        }

        // Le righe del file dalla seconda in poi, senza spazi ripetuti, unite da '|'.
        string Righe(string nome)
        {
            // Dropping the first line removes the outcome flag, and collapsing runs of spaces
            // removes the padding of log columns.
            return string.Join("|", File.ReadAllLines(Percorso(nome)).Skip(1).Select(r => Regex.Replace(r.Trim(), " +", " ")));
        }

        // Scrive i file fab, posfab, ter e poster (null: il file manca) e li importa.
        void ImportaImmobili(params string[] testi)
        {
            // The names share the prefix passed as NomeFileImmobili; the assertions expect the
            // program to complete that prefix with these suffixes.
            string[] nomi = { "IMM_fab", "IMM_posfab", "IMM_ter", "IMM_poster" };
            for (int i = 0; i < nomi.Length; i++)
            {
                // Deleting matters when an earlier call in the same test wrote this file;
                // File.Delete does not throw when the file is absent.
                if (testi[i] == null)
                    File.Delete(Percorso(nomi[i]));
                else
                    Scrivi(nomi[i], testi[i]);
            }
            Program.ImportImmobili(Argomenti("/ImportImmobili", "/NomeFileImmobili=" + Percorso("IMM_")));
        }

        void AssertEsito(string nome, string esito, string testo)
        {
            // The first line is 1 on success and 0 on failure; the text check covers the whole
            // file.
            Assert.Equal(esito, File.ReadAllLines(Percorso(nome))[0]);
            Assert.Contains(testo, File.ReadAllText(Percorso(nome)));
        }

        [Fact]
        public void CreaDatabase_crea_la_cartella_DB_con_le_quattro_tabelle()
        {
            CreaDB();
            AssertEsito("log.txt", "1", "Database creato in " + CartellaDB);
            foreach (var tabella in new[] { "Soggetti.txt", "Immobili.txt", "Possessi.txt", "Dichiarazioni.txt" })
                Assert.Empty(Tabella(tabella));
        }

        [Fact]
        public void CancellaDatabase_cancella_la_cartella_DB()
        {
            CreaDB();
            Program.CancellaDB(Argomenti("/CancellaDatabase"));
            AssertEsito("log.txt", "1", "Database cancellato: " + CartellaDB);
            Assert.False(Directory.Exists(CartellaDB));
        }

        [Fact]
        public void RetDriveITSProc_trova_ES_alla_radice_del_drive()
        {
            // ES goes at the root of the drive that holds the temp folder; creata records whether
            // the test made it, so an existing folder is left in place.
            string es = Path.Combine(Path.GetPathRoot(Path.GetTempPath()), "ES");
            bool creata = Directory.Exists(es) == false;
            Directory.CreateDirectory(es);
            try
            {
                Program.DEspando(new[] { "/RetDriveITSProc", "/NomeFileOut=" + Percorso("out.txt") });
            }
            finally
            {
                if (creata)
                    Directory.Delete(es);
            }
            AssertEsito("out.txt", "1", "Procedura trovata in " + es + Path.DirectorySeparatorChar);
        }

        [Fact]
        public void CreaDatabase_e_CancellaDatabase_rifiutano_quel_che_non_possono_fare()
        {
            CreaDB();
            // A second creation is refused because the DB folder already exists.
            CreaDB();
            AssertEsito("log.txt", "0", "Database già presente in " + CartellaDB);
            Program.CancellaDB(Argomenti("/CancellaDatabase"));
            // A second deletion is refused because the folder is gone.
            Program.CancellaDB(Argomenti("/CancellaDatabase"));
            AssertEsito("log.txt", "0", "Database non presente in " + CartellaDB);
            // Without DriveEspando, creation stops at the drive check.
            Program.CreaDB(new[] { "/CreaDatabase", "/NomeFileLog=" + Percorso("log.txt") });
            AssertEsito("log.txt", "0", "Drive della procedura non indicato");
            // Confirms that no DB folder appeared under the working directory.
            Assert.False(Directory.Exists("DB"));
        }

        [Fact]
        public void ImportAnagrafica_importa_i_soggetti_e_ne_scrive_il_log()
        {
            CreaDB();
            string file = Scrivi("ana.txt", "RSSMRA80A01H501U;Mario Rossi\nXX12;Luca Bianchi\n");
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + file));
            AssertEsito("out.txt", "1", "");
            string log = File.ReadAllText(Percorso("log.txt"));
            // Log columns are padded; the second row is saved although its code fails the format
            // check, as the table assertion below shows.
            Assert.Contains("|1          | RSSMRA80A01H501U        | Mario Rossi             | |", log);
            Assert.Contains("|2          | XX12                    | Luca Bianchi            | | Codice fiscale formalmente errato", log);
            // The type is not written to the log by name.
            Assert.DoesNotContain("ContribuenteI", log);
            Assert.Equal(new[] { "1;RSSMRA80A01H501U;Mario Rossi;Kimport", "2;XX12;Luca Bianchi;Kimport" }, Tabella("Soggetti.txt"));
        }

        [Fact]
        public void ImportAnagrafica_aggiorna_per_codice_fiscale_e_scarta_le_righe_incomplete()
        {
            CreaDB();
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Scrivi("a1.txt", "01234567890;Ditta Srl\n")));
            // The first line lacks a name and the assertions expect it to be left out of the log;
            // the blank line is skipped, and the known code keeps code 1 with the new name.
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Scrivi("a2.txt", "RSSMRA80A01H501U;\n\n01234567890;Ditta Nuova Srl\n")));
            Assert.Equal(new[] { "1;01234567890;Ditta Nuova Srl;Kimport" }, Tabella("Soggetti.txt"));
            string log = File.ReadAllText(Percorso("log.txt"));
            Assert.Contains("|1          | 01234567890             | Ditta Nuova Srl         | |", log);
            Assert.DoesNotContain("RSSMRA80A01H501U", log);
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Percorso("manca.txt")));
            AssertEsito("out.txt", "0", "File non trovato: " + Percorso("manca.txt"));
            // Without the file parameter the program reports missing parameters.
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica"));
            AssertEsito("out.txt", "0", "Mancano uno o più parametri");
        }

        [Fact]
        public void ImportImmobili_inserisce_immobili_soggetti_e_possessi()
        {
            CreaDB();
            // Fab 1 has two owners at 50, fab 2 one owner at 100 and ter 1 one owner; an owner
            // repeated across properties is added once, so two subjects result.
            ImportaImmobili("1;10;100;1;500.50\n2;10;101;;320\n", "1;RSSMRA80A01H501U;Mario Rossi;50\n1;VRDGPP70B02F205X;Giuseppe Verdi;50\n2;VRDGPP70B02F205X;Giuseppe Verdi;100\n", "1;5;200;;80.25\n", "1;RSSMRA80A01H501U;Mario Rossi;100\n");
            AssertEsito("out.txt", "1", "");
            Assert.Equal("|Fabbricato n° 1 Importato: True Cod.immobile: 1|- Immobile inserito"
                + "|Proprietario Mario Rossi RSSMRA80A01H501U|- Soggetto inserito in anagrafica con codice 1|- Possesso inserito con quota 50"
                + "|Proprietario Giuseppe Verdi VRDGPP70B02F205X|- Soggetto inserito in anagrafica con codice 2|- Possesso inserito con quota 50"
                + "||Fabbricato n° 2 Importato: True Cod.immobile: 2|- Immobile inserito|Proprietario Giuseppe Verdi VRDGPP70B02F205X|- Possesso inserito con quota 100"
                + "||Terreno n° 1 Importato: True Cod.immobile: 3|- Immobile inserito|Proprietario Mario Rossi RSSMRA80A01H501U|- Possesso inserito con quota 100", Righe("log.txt"));
            // Codes run across both types, so the ter row gets 3, and 500.50 keeps its written
            // scale.
            Assert.Equal(new[] { "1;F;10;100;1;500.50;Kimport", "2;F;10;101;;320;Kimport", "3;T;5;200;;80.25;Kimport" }, Tabella("Immobili.txt"));
            Assert.Equal(new[] { "1;1;50;Kimport", "1;2;50;Kimport", "2;2;100;Kimport", "3;1;100;Kimport" }, Tabella("Possessi.txt"));
            Assert.Equal(2, Tabella("Soggetti.txt").Length);
        }

        [Fact]
        public void ImportImmobili_riporta_le_variazioni_e_rifiuta_i_file_errati()
        {
            CreaDB();
            // Empty ter and poster files are valid and import nothing.
            ImportaImmobili("1;10;100;1;500\n2;10;101;;320\n", "1;RSSMRA80A01H501U;Mario Rossi;100\n", "", "");
            // The second run changes the value of fab 1 and its owner's share and leaves fab 2 as
            // it was, so only fab 1 is marked imported.
            ImportaImmobili("1;10;100;1;510.5\n2;10;101;;320\n", "1;RSSMRA80A01H501U;Mario Rossi;50\n", "", "");
            Assert.Equal("|Fabbricato n° 1 Importato: True Cod.immobile: 1|- Rendita variata da 500 a 510.5|Proprietario Mario Rossi RSSMRA80A01H501U|- Quota variata da 100 a 50"
                + "||Fabbricato n° 2 Importato: False Cod.immobile: 2|- Nessuna variazione", Righe("log.txt"));
            Assert.Equal(new[] { "1;F;10;100;1;510.5;Kimport", "2;F;10;101;;320;Kimport" }, Tabella("Immobili.txt"));
            Assert.Equal(new[] { "1;1;50;Kimport" }, Tabella("Possessi.txt"));

            // Every row here has a fault: an unparsable number, a row missing a field with a
            // non-numeric value, a number repeated because the faulty row 2 was still recorded,
            // and a short row. The owner rows name an unknown property or lack fields, and the
            // null entry removes the poster file.
            ImportaImmobili("X;10;100;1;5\n2;10;;;abc\n2;1;2;;1\n1;2\n", "9;RSSMRA80A01H501U;Mario Rossi;x\n;;;1\n", "", null);
            Assert.Equal("0", File.ReadAllLines(Percorso("out.txt"))[0]);
            // Errors are listed per file in file order, with one line per fault, so a row can
            // appear several times, and the missing file appears at row 0.
            Assert.EndsWith("|Fabbricati|| 1| Numero immobile non valido|| 2| Foglio o particella mancante|| 2| Rendita non numerica|| 3| Numero immobile ripetuto|| 4| Numero di campi errato"
                + "|Proprietari Fabbricati|| 1| Immobile 9 non presente nel file degli immobili|| 1| Quota non numerica|| 2| Numero immobile non valido|| 2| Codice fiscale o denominazione mancante"
                + "|Proprietari Terreni|| 0| File non trovato: " + Percorso("IMM_poster"), Righe("out.txt"));
            // Rejected files leave the tables exactly as the previous import wrote them.
            Assert.Equal(new[] { "1;F;10;100;1;510.5;Kimport", "2;F;10;101;;320;Kimport" }, Tabella("Immobili.txt"));
            Assert.Equal(new[] { "1;1;50;Kimport" }, Tabella("Possessi.txt"));
        }

        [Fact]
        public void ImportTelematico_importa_le_dichiarazioni_dei_record_B()
        {
            CreaDB();
            // The C record between head and tail is ignored; the two B records give two
            // declarations.
            string file = Scrivi("DATI.TXT", "A TESTA\nBRSSMRA80A01H501UMario Rossi\nC ALTRO\nBGLLPLA75D04A944YPaola Gialli\nZ\n");
            Program.ImportTelematico(Argomenti("/ImportTelematico", "/NomeFileTelematico=" + file, "/TipoFileTelematico=327"));
            AssertEsito("out.txt", "1", "");
            Assert.EndsWith("LOG ESITO TRASCO TELEMATICO|*-----------------------------*|Record 2: RSSMRA80A01H501U Mario Rossi importato, soggetto 1"
                + "|Record 4: GLLPLA75D04A944Y Paola Gialli importato, soggetto 2", Righe("log.txt"));
            // The expected rows end with an empty user column.
            Assert.Equal(new[] { "327;1;DATI.TXT;", "327;2;DATI.TXT;" }, Tabella("Dichiarazioni.txt"));
        }

        [Fact]
        public void ImportDaPathTelematico_importa_ogni_file_della_cartella()
        {
            CreaDB();
            // The subject already in the table is reused as code 1 in both files and the new one
            // gets 2; three B records give three declaration rows.
            File.WriteAllText(Path.Combine(CartellaDB, "Soggetti.txt"), "1;RSSMRA80A01H501U;Mario Rossi;Kimport\n");
            Directory.CreateDirectory(Percorso("tel"));
            Scrivi("tel/F1.TXT", "A\nBRSSMRA80A01H501UMario Rossi\nZ\n");
            Scrivi("tel/F2.TXT", "A\nBGLLPLA75D04A944YPaola Gialli\nBRSSMRA80A01H501UMario Rossi\nZ\n");
            Program.ImportDaPathTelematico(Argomenti("/ImportDaPathTelematico", "/NomeFileTelematico=" + Percorso("tel"), "/TipoFileTelematico=327"));
            // Each file gets its own out and log files beside it, named after the file.
            AssertEsito("tel/F1.TXT_out.log", "1", "");
            AssertEsito("tel/F2.TXT_out.log", "1", "");
            Assert.EndsWith("|Record 2: RSSMRA80A01H501U Mario Rossi importato, soggetto 1", Righe("tel/F1.TXT.log"));
            Assert.EndsWith("|Record 2: GLLPLA75D04A944Y Paola Gialli importato, soggetto 2|Record 3: RSSMRA80A01H501U Mario Rossi importato, soggetto 1", Righe("tel/F2.TXT.log"));
            Assert.Equal(3, Tabella("Dichiarazioni.txt").Length);
        }

        [Fact]
        public void ImportTelematico_rifiuta_i_file_senza_testa_o_coda()
        {
            CreaDB();
            // With no tail, the two-line file is reported at record 2, and the out file is
            // expected to repeat the parameters.
            string file = Scrivi("NOZ.TXT", "A\nBRSSMRA80A01H501UMario Rossi\n");
            Program.ImportTelematico(Argomenti("/ImportTelematico", "/NomeFileTelematico=" + file, "/TipoFileTelematico=327"));
            AssertEsito("out.txt", "0", "/TipoFileTelematico=327");
            AssertEsito("out.txt", "0", "Record 2: manca il record di coda Z");
            // This file lacks a head and its second record is a B with only blanks, so both
            // messages appear and no table changes; the leading B record is never checked.
            file = Scrivi("NOA.TXT", "BRSSMRA80A01H501UMario Rossi\nB   \nZ\n");
            Program.ImportTelematico(Argomenti("/ImportTelematico", "/NomeFileTelematico=" + file, "/TipoFileTelematico=327"));
            Assert.EndsWith("|Record 1: manca il record di testa A|Record 2: codice fiscale mancante", Righe("out.txt"));
            Assert.Empty(Tabella("Soggetti.txt"));
            Assert.Empty(Tabella("Dichiarazioni.txt"));
            // Leaving out TipoFileTelematico is reported as missing parameters.
            Program.ImportTelematico(Argomenti("/ImportTelematico", "/NomeFileTelematico=" + file));
            AssertEsito("out.txt", "0", "mancano dei parametri");
        }
    }
}
