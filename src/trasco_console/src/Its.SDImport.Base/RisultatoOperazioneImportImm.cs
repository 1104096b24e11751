/*
 * Report of a property import: per type, entries keyed by the number used in the input file, each
 * with the table code, messages, and owner messages keyed by fiscal code.
 */
using System.Collections.Generic;

namespace Its.SDImport.Base.Serv_UtilitySD
{
    public class RisultatoOperazioneImportImm : RisultatoOperazione
    {
        public FileImportImmobili FileImport { get; set; }
        public Dictionary<int, DatiImmobile> Fabbricati { get; set; } = new Dictionary<int, DatiImmobile>();
        public Dictionary<int, DatiImmobile> Terreni { get; set; } = new Dictionary<int, DatiImmobile>();
    }

    public class DatiImmobile
    {
        /// <summary>
        /// True only when the property row itself was added or its value changed; owner changes do
        /// not set it.
        /// </summary>
        public bool Importato { get; set; }
        public int IdImmobile { get; set; }
        public List<DatiVariazione> DatiVar { get; set; } = new List<DatiVariazione>();
        public Dictionary<string, DatiPossessore> DatiPos { get; set; } = new Dictionary<string, DatiPossessore>();
    }

    public class DatiPossessore
    {
        public string DescrSoggetto { get; set; }
        public string CodFiscale { get; set; }
        public List<DatiVariazione> DatiVar { get; set; } = new List<DatiVariazione>();
    }

    public class DatiVariazione
    {
        public string Messaggio { get; set; }
    }
}
