using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ConsoleApplication5;
using Xunit;

namespace ConsoleApplicationTALVORIX.Tests
{
    // Program tiene un solo SDImport statico: i test stanno in una sola classe, che xunit esegue in sequenza.
    public class ProgramTests : IDisposable
    {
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

        void AssertEsito(string nome, string esito, string testo)
        {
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
            CreaDB();
            AssertEsito("log.txt", "0", "Database già presente in " + CartellaDB);
            Program.CancellaDB(Argomenti("/CancellaDatabase"));
            Program.CancellaDB(Argomenti("/CancellaDatabase"));
            AssertEsito("log.txt", "0", "Database non presente in " + CartellaDB);
            Program.CreaDB(new[] { "/CreaDatabase", "/NomeFileLog=" + Percorso("log.txt") });
            AssertEsito("log.txt", "0", "Drive della procedura non indicato");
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
            Assert.Contains("|1          | RSSMRA80A01H501U        | Mario Rossi             | |", log);
            Assert.Contains("|2          | XX12                    | Luca Bianchi            | | Codice fiscale formalmente errato", log);
            Assert.DoesNotContain("ContribuenteI", log);
            Assert.Equal(new[] { "1;RSSMRA80A01H501U;Mario Rossi;Kimport", "2;XX12;Luca Bianchi;Kimport" }, Tabella("Soggetti.txt"));
        }

        [Fact]
        public void ImportAnagrafica_aggiorna_per_codice_fiscale_e_scarta_le_righe_incomplete()
        {
            CreaDB();
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Scrivi("a1.txt", "01234567890;Ditta Srl\n")));
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Scrivi("a2.txt", "RSSMRA80A01H501U;\n\n01234567890;Ditta Nuova Srl\n")));
            Assert.Equal(new[] { "1;01234567890;Ditta Nuova Srl;Kimport" }, Tabella("Soggetti.txt"));
            string log = File.ReadAllText(Percorso("log.txt"));
            Assert.Contains("|1          | 01234567890             | Ditta Nuova Srl         | |", log);
            Assert.DoesNotContain("RSSMRA80A01H501U", log);
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica", "/PathFileAna=" + Percorso("manca.txt")));
            AssertEsito("out.txt", "0", "File non trovato: " + Percorso("manca.txt"));
            Program.ImportAnagrafica(Argomenti("/ImportAnagrafica"));
            AssertEsito("out.txt", "0", "Mancano uno o più parametri");
        }
    }
}
