// Remplaçant de any2csv.dll : conversion d'un fichier texte vers l'encodage du système.
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.UTILS
{
    public class Any2ansi
    {
        /// <summary>
        /// Lit le fichier (encodage repéré par sa marque d'ordre d'octets, UTF-8 sinon) et l'écrit en Encoding.Default.
        /// </summary>
        public void any2ansi(string fichierEntree, string fichierSortie)
        {
            File.WriteAllText(fichierSortie, File.ReadAllText(fichierEntree), Encoding.Default);
        }
    }
}
