// Remplaçant de libCtlRPSS.dll : contrôle de cohérence des lignes d'un fichier RPSS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.HAD.PAPRICA
{
    public class CtlRPSS
    {
        private static readonly string[] formatsAcceptes = { "H02", "H12", "HA2", "HB2" };

        /// <summary>
        /// Anomalies bloquantes : ligne de moins de 135 caractères, code de format non accepté, FINESS ([3,12) en DGF,
        /// [12,21) en OQN) autre que celui donné, date d'entrée [85,93) qui n'est pas une date. Non bloquante : date
        /// d'entrée hors de l'année ou après le mois de la période. Les lignes sans anomalie bloquante vont dans
        /// fichierSortie ; une ligne par anomalie dans fichierErreurs.
        /// </summary>
        public void ctlCoherRPSS(string fichierEntree, string fichierSortie, string fichierErreurs, string finess,
            bool bDGF, bool bOQN, int periode, int annee, out ulong nbBloquants, out ulong nbNonBloquants, out ulong nbLignes)
        {
            nbBloquants = nbNonBloquants = nbLignes = 0;
            using (StreamWriter sortie = new StreamWriter(fichierSortie, false, Encoding.Default))
            using (StreamWriter erreurs = new StreamWriter(fichierErreurs, false, Encoding.Default))
            {
                foreach (string ligne in File.ReadAllLines(fichierEntree, Encoding.Default))
                {
                    nbLignes++;
                    List<string> anomalies = new List<string>();
                    DateTime dateEntree = DateTime.MinValue;
                    if (ligne.Length < 135)
                        anomalies.Add("enregistrement de moins de 135 caractères");
                    else
                    {
                        string format = ligne.Substring(0, 3), finessLu = ligne.Substring(bOQN ? 12 : 3, 9), date = ligne.Substring(85, 8);
                        if (Array.IndexOf(formatsAcceptes, format) < 0)
                            anomalies.Add("code de format " + format + " non accepté");
                        if (finessLu != finess)
                            anomalies.Add("FINESS " + finessLu + " différent de " + finess);
                        if (!DateTime.TryParseExact(date, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateEntree))
                            anomalies.Add("date d'entrée " + date + " invalide");
                    }
                    foreach (string anomalie in anomalies)
                        erreurs.WriteLine("Ligne " + nbLignes + " : " + anomalie);
                    if (anomalies.Count > 0)
                    {
                        nbBloquants++;
                        continue;
                    }
                    if (dateEntree.Year != annee || dateEntree.Month > periode)
                    {
                        erreurs.WriteLine("Ligne " + nbLignes + " : date d'entrée " + ligne.Substring(85, 8) + " hors de la période " + periode + "/" + annee);
                        nbNonBloquants++;
                    }
                    sortie.WriteLine(ligne);
                }
            }
        }
    }
}
