// Remplaçant de ControlIntegrite.dll : calcul de la signature (CRC-32) d'une liste de fichiers.
using System.IO;

namespace UtilPOP
{
    public class ControlIntegrite
    {
        /// <summary>
        /// CRC-32 des octets des fichiers lus dans l'ordre donné, en hexadécimal ; un fichier absent lève une exception.
        /// </summary>
        public static string CalculVersion(string[] fichiers)
        {
            uint crc = 0xFFFFFFFF;
            foreach (string fichier in fichiers)
            {
                foreach (byte octet in File.ReadAllBytes(fichier))
                {
                    crc ^= octet;
                    for (int i = 0; i < 8; i++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (~crc).ToString("X8");
        }
    }
}
