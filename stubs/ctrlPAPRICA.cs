// Remplaçant de ctrlPAPRICA.dll : contrôle de l'enchaînement des séquences dans chaque séjour RPSS.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.HAD.PAPRICA
{
    public class CtrlPAPRICA
    {
        /// <summary>
        /// Dans chaque séjour ([41,61) du fichier trié), les n° de séquence [95,97) vont de 01 en 01 sans trou ni
        /// répétition (une répétition n'est admise que pour une autre sous-séquence [132,135)). Écrit
        /// wks\ctrl_ench_rpss.ctl et wks\ctrl_ench_rpss.log.html ; renvoie le nombre d'anomalies.
        /// </summary>
        public int CtrlEnchRPSS(string fichierRPSS, string repApplication)
        {
            List<string> anomalies = new List<string>();
            string sejourPrec = null, sequencePrec = null, sousSequencePrec = null;
            int numeroPrec = 0, nbLignes = 0, nbSejours = 0;

            foreach (string ligne in File.ReadAllLines(fichierRPSS, Encoding.Default))
            {
                nbLignes++;
                string l = ligne.PadRight(135);
                string sejour = l.Substring(41, 20), sequence = l.Substring(95, 2), sousSequence = l.Substring(132, 3);
                if (sejour != sejourPrec)
                    nbSejours++;
                int attendu = sejour != sejourPrec ? 1
                    : sequence == sequencePrec && sousSequence != sousSequencePrec ? numeroPrec : numeroPrec + 1;
                int lu;
                int.TryParse(sequence, out lu);
                if (lu != attendu)
                    anomalies.Add("Séjour " + sejour.Trim() + " : séquence " + sequence + " au lieu de " + attendu.ToString("00") + " (ligne " + nbLignes + ")");
                sejourPrec = sejour;
                sequencePrec = sequence;
                sousSequencePrec = sousSequence;
                numeroPrec = lu;
            }

            string repWks = Path.Combine(repApplication, "wks");
            using (StreamWriter ctl = new StreamWriter(Path.Combine(repWks, "ctrl_ench_rpss.ctl"), false, Encoding.Default))
            {
                ctl.WriteLine("Contrôle de l'enchaînement des RPSS : " + fichierRPSS);
                ctl.WriteLine("Lignes lues : " + nbLignes + " ; séjours : " + nbSejours + " ; anomalies : " + anomalies.Count);
                foreach (string anomalie in anomalies)
                    ctl.WriteLine(anomalie);
            }
            using (StreamWriter html = new StreamWriter(Path.Combine(repWks, "ctrl_ench_rpss.log.html"), false, Encoding.UTF8))
            {
                html.WriteLine("<html><head><meta charset=\"utf-8\"><title>Contrôle de l'enchaînement des RPSS</title></head><body>");
                html.WriteLine("<h1>Contrôle de l'enchaînement des RPSS</h1><p>" + nbSejours + " séjour(s), " + anomalies.Count + " anomalie(s)</p><ul>");
                foreach (string anomalie in anomalies)
                    html.WriteLine("<li>" + System.Security.SecurityElement.Escape(anomalie) + "</li>");
                html.WriteLine("</ul></body></html>");
            }
            return anomalies.Count;
        }
    }
}
