/*
 * Base class for the UI tests. Its constructor creates a fresh temporary input folder and puts an
 * xdg-open shell script first on PATH, so every file the code opens is appended to ouverts.txt
 * instead of being launched. It also records the forms already open and starts a 50 ms timer that
 * closes any form opened later. Ouverts polls that log, and the other helpers write input files
 * and build fixed-width lines. Parallel runs are disabled because PATH and Application.OpenForms
 * are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace paprica.Tests
{
    /// <summary>
    /// Base des tests : ferme depuis une minuterie les fenêtres modales que le code ouvre (boîtes de message dont le
    /// texte est gardé, A propos), remplace xdg-open par un script qui note le fichier ouvert, et prépare un dossier
    /// d'entrées hors du dossier d'application.
    /// </summary>
    public abstract class Outils : IDisposable
    {
        protected static readonly string App = Application.StartupPath;
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Hook that subclasses replace to inspect a form that is not a message box just before the
        /// timer closes it. By default it does nothing.
        /// </summary>
        protected Action<Form> Examine = f => { };
        protected readonly string Entrees = Path.Combine(Path.GetTempPath(), "paprica-tests", Guid.NewGuid().ToString("N"));
        private readonly System.Windows.Forms.Timer minuterie = new System.Windows.Forms.Timer();
        private readonly List<Form> presentes = new List<Form>();

        protected Outils()
        {
            Directory.CreateDirectory(Entrees);
            File.WriteAllText(Path.Combine(Entrees, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + Path.Combine(Entrees, "ouverts.txt") + "\n");
            // WaitForExit ensures the script is executable before any test can trigger it.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(Entrees, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Entrees + ":" + Environment.GetEnvironmentVariable("PATH"));
            // Forms already open before the test are recorded so the timer leaves them alone.
            presentes.AddRange(Application.OpenForms.Cast<Form>());
            minuterie.Interval = 50;
            minuterie.Tick += delegate
            {
                // ToList takes a copy, because closing a form changes OpenForms while the loop is
                // running.
                foreach (Form f in Application.OpenForms.Cast<Form>().Except(presentes).ToList())
                {
                    // A form with this private instance field is treated as a message box, and its
                    // text is kept in Messages.
                    FieldInfo texte = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (texte != null)
                        Messages.Add((string)texte.GetValue(f));
                    else
                        Examine(f);
                    f.Close();
                }
            };
            minuterie.Start();
        }

        public virtual void Dispose()
        {
            // Only the timer is released; the Entrees folder stays on disk.
            minuterie.Dispose();
        }

        /// <summary>Fichiers passés à xdg-open, attendus jusqu'à ce qu'il y en ait <paramref name="nombre"/>.</summary>
        protected string[] Ouverts(int nombre)
        {
            string journal = Path.Combine(Entrees, "ouverts.txt");
            // Polls at most 100 times at 50 ms, about five seconds, then returns whatever lines
            // exist, possibly fewer than requested.
            for (int i = 0; i < 100 && (!File.Exists(journal) || File.ReadAllLines(journal).Length < nombre); i++)
                Thread.Sleep(50);
            return File.Exists(journal) ? File.ReadAllLines(journal) : new string[0];
        }

        protected string Ecrit(string nom, params string[] lignes)
        {
            string chemin = Path.Combine(Entrees, nom);
            File.WriteAllLines(chemin, lignes);
            return chemin;
        }

        /// <summary>Ligne RPSS de 135 caractères.</summary>
        protected static string Rpss(string sejour, string dateEntree, string sequence, string sousSequence = "001",
            string finess = "750000001", string format = "H02")
        {
            // The prefix is 3+9+9+20+20+24 = 85 characters, so the date falls at [85,93), where
            // CtlRPSS reads it. The finess sits at [3,12). The line reaches 135 characters only if
            // sequence has 2 characters.
            return format + finess + "920000002" + new string(' ', 20) + sejour.PadRight(20) + new string(' ', 24)
                + dateEntree + "  " + sequence + new string(' ', 35) + sousSequence;
        }

        /// <summary>Ligne ANO-HOSP : version, codes retour, clé anonyme, n° de séjour administratif.</summary>
        protected static string AnoHosp(string cle, string sejour)
        {
            // With cle up to 17 and sejour up to 20 characters, the line is 45 characters long.
            // Longer values are not truncated.
            return "V01" + "00000" + cle.PadRight(17) + sejour.PadRight(20);
        }

        protected static string Lire(string chemin)
        {
            return File.ReadAllText(chemin);
        }

        protected static T Controle<T>(Control parent, string nom) where T : Control
        {
            // Searches child controls recursively. It throws if no control has this name or if the
            // first match is not a T.
            return (T)parent.Controls.Find(nom, true)[0];
        }
    }
}
