/*
 * Result types for the operations: a success flag with log lines, extended either with the ES
 * folders found or with one entry per imported subject row.
 */
using System.Collections.Generic;

namespace Its.SDImport.Base.Serv_UtilitySD
{
    public class RisultatoOperazione
    {
        public bool Esito { get; set; }
        public List<string> LogEsito { get; set; } = new List<string>();
    }

    public class RisultatoOperazioneDrive : RisultatoOperazione
    {
        public List<string> ElencoDrive { get; set; } = new List<string>();
    }

    public class RisultatoOperazioneImportAna : RisultatoOperazione
    {
        public List<DatiSoggetto> DatiSoggetto { get; set; } = new List<DatiSoggetto>();
    }

    public class DatiSoggetto
    {
        public int CodiceAna { get; set; }
        public string CodiceFiscale { get; set; }
        public SDImport.TipoCodAna Tipo { get; set; }
        public string RagSoc { get; set; }
        /// <summary>
        /// Stays empty for accepted rows and holds the row's rejection or fiscal-code warning
        /// otherwise.
        /// </summary>
        public string Errore { get; set; } = "";
        public bool Qua_Ana { get; set; }
    }
}
