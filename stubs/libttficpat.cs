// Remplaçant de libttficpat.dll : export du fichier des médicaments, le n° de séjour remplacé par le n° d'ordre.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.GENRSA
{
    public class CFichComp
    {
        private const string tableCorrespondance = "tabcor.txt";

        /// <summary>
        /// La base désignée par la chaîne de connexion n'est pas lue par ce remplaçant.
        /// </summary>
        public CFichComp(string chaineConnexion)
        {
        }

        /// <summary>
        /// Lit un fichier .fmt : une ligne "NOM POSITION LONGUEUR" par champ, position comptée depuis 0.
        /// </summary>
        private static Dictionary<string, int[]> LitFormat(string fichierFmt)
        {
            Dictionary<string, int[]> champs = new Dictionary<string, int[]>();
            foreach (string ligne in File.ReadAllLines(fichierFmt))
            {
                string[] zones = ligne.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (zones.Length == 3)
                    champs[zones[0]] = new int[] { int.Parse(zones[1]), int.Parse(zones[2]) };
            }
            return champs;
        }

        private static string Champ(string ligne, int[] champ)
        {
            return ligne.PadRight(champ[0] + champ[1]).Substring(champ[0], champ[1]).Trim();
        }

        /// <summary>
        /// Écrit dans repSortie la table séjour;n° d'ordre lue dans le fichier noSejourNoSeq (champs NOSEJ et NOSEQ).
        /// </summary>
        public void CreerTabCor(string fichier, string fichierFmt, string repSortie)
        {
            Dictionary<string, int[]> champs = LitFormat(fichierFmt);
            List<string> table = new List<string>();
            foreach (string ligne in File.ReadAllLines(fichier, Encoding.Default))
                table.Add(Champ(ligne, champs["NOSEJ"]) + ";" + Champ(ligne, champs["NOSEQ"]));
            File.WriteAllLines(Path.Combine(repSortie, tableCorrespondance), table.ToArray(), Encoding.Default);
        }

        /// <summary>
        /// Écrit med_pat_exp.txt (lignes dont le séjour NOSEJ est connu, n° de séjour remplacé par le n° d'ordre),
        /// med_ansi.log.txt (lignes de séjour inconnu) et med_pat.log.txt (comptes) ; renvoie le nombre de lignes
        /// exportées, -1 si le fichier, son format ou la table de correspondance ne peuvent être lus.
        /// </summary>
        public int tt_MED(string finess, string annee, string periode, string fichierMed, string fichierFmt, string repSortie)
        {
            int[] sejour;
            string[] lignes;
            Dictionary<string, string> table = new Dictionary<string, string>();
            try
            {
                sejour = LitFormat(fichierFmt)["NOSEJ"];
                foreach (string ligne in File.ReadAllLines(Path.Combine(repSortie, tableCorrespondance), Encoding.Default))
                {
                    string[] zones = ligne.Split(';');
                    table[zones[0]] = zones[1];
                }
                lignes = File.ReadAllLines(fichierMed, Encoding.Default);
            }
            catch
            {
                return -1;
            }

            int nbExportees = 0;
            using (StreamWriter export = new StreamWriter(Path.Combine(repSortie, "med_pat_exp.txt"), false, Encoding.Default))
            using (StreamWriter inconnues = new StreamWriter(Path.Combine(repSortie, "med_ansi.log.txt"), false, Encoding.Default))
            {
                foreach (string ligne in lignes)
                {
                    string numeroOrdre;
                    if (table.TryGetValue(Champ(ligne, sejour), out numeroOrdre))
                    {
                        string l = ligne.PadRight(sejour[0] + sejour[1]);
                        export.WriteLine(l.Substring(0, sejour[0]) + numeroOrdre.PadRight(sejour[1]) + l.Substring(sejour[0] + sejour[1]));
                        nbExportees++;
                    }
                    else
                        inconnues.WriteLine("Séjour inconnu : " + ligne);
                }
            }
            File.WriteAllLines(Path.Combine(repSortie, "med_pat.log.txt"), new string[] {
                "FINESS : " + finess + " ; année : " + annee + " ; période : " + periode,
                "Lignes lues : " + lignes.Length,
                "Lignes exportées : " + nbExportees,
                "Lignes de séjour inconnu : " + (lignes.Length - nbExportees) }, Encoding.Default);
            return nbExportees;
        }
    }
}
