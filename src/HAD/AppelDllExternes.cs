using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Utilite;

namespace HAD
{
	/// <summary>
	/// Description résumée de AppelDllExternes.
	/// </summary>
	public class AppelDllExternes
	{
	  /// <summary>
	  /// The calling convention must match the native exports. String arguments are marshalled as
	  /// ANSI by default.
	  /// </summary>
	  [DllImport("librapss.dll", CallingConvention = CallingConvention.Cdecl)]
	  static extern int genere_rapss(string ficIni,string sdatedeb,string sdatefin);

	  [DllImport("etape1.dll", CallingConvention = CallingConvention.Cdecl)]
	  static extern int etape1(string drep,string ficanohosp,string fhosppmsi);

		[DllImport("etape2.dll", CallingConvention = CallingConvention.Cdecl)]
	  static extern int etape2(string drep, string fnoext);

		[DllImport("trific.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int trific(string sNomFicSSP,out ulong dNbLigTT,out ulong dNbLigFilt);


		// Déclaration de la méthode d'appel Genere_rapss
		static int goGenere_rapss(string ficIni,string sdatedeb,string sdatefin)
		{
			return genere_rapss(ficIni,sdatedeb,sdatefin);
		}

		// Déclaration de la méthode d'appel Etape 1
		private static int goLance_etape1(string drep,string ficanohosp,string fhosppmsi)
		{

			return etape1(drep,ficanohosp,fhosppmsi);
		}

		// Déclaration de la méthode d'appel Etape2
		static int goLance_etape2(string drep, string fnoext)
		{
			return etape2(drep, fnoext);
		}

		// Déclaration de la méthode d'appel GoTrific
		/// <summary>
		/// Méthode d'appel de la DLL TRIFIC
		/// </summary>
		/// <param name="sNomFicSSP"></param>
		/// <param name="dNbLigTT"></param>
		/// <param name="dNbLigFilt"></param>
		/// <returns></returns>
		public static int goTrific(string sNomFicSSP,out ulong dNbLigTT, out ulong dNbLigFilt)
		{
			return trific(sNomFicSSP,out dNbLigTT,out dNbLigFilt);
		}

		// Appel de la DLL Genere_RAPSS
		public static int AppGenrapss( string sAppDir, string sDateDeb ,string sDateFin)
		{
			try
			{
				return goGenere_rapss( sAppDir + @"\paprica.ini", sDateDeb, sDateFin );
			}
			catch
			{
				// Any exception, including a missing DLL, gives -1, which cannot be told apart
				// from a native -1.
				return -1;
			}
		}


		// Appel des DLL Etape 1
		public static string AppEtap1( string appPath, string sEtapFolder, string fichierErr )
		{
			int resultat;
			StreamWriter LogFile;

			try
			{
				// Directory arguments end with a backslash before the native code receives them.
				resultat = goLance_etape1( appPath +@"\",
					sEtapFolder+@"\ANOHOSP1.SRT",
					sEtapFolder+@"\HOSPMSI1.SRT" );

				// En cas d'erreur, on retourne le résultat de la DLL
				switch ( resultat )
				{
					case 0:		// OK
					{
						// On success, the path of the produced file is returned. Callers must test
						// for the "ERREUR" string instead.
						return sEtapFolder+@"\" + "ANO-PMSI.$$$";
					}
					default:
					{
						// Écriture de l'erreur dans le fichier d'erreurs
						LogFile=new StreamWriter( fichierErr, true, System.Text.Encoding.Default );
						// The error file is opened in append mode, so earlier messages are kept.
						LogFile.WriteLine("Résultat de la création du fichier ANO-PMSI : "+resultat);
						LogFile.Close();

						return "ERREUR";
					}
				}
			}
			catch
			{
				return "ERREUR";
			}
		}

		// Appels des DLL Etape 2 
		public static bool AppEtap2( string sEtapFolder, string sNoExt,string fichierLog,string fichierErr )
		{
			// The log and error files are merged before chaining runs, whatever its result.
			Util.FusionAnopRam( fichierLog );
			Util.FusionAnopRam( fichierErr );

			int resultat;
			StreamWriter LogFile;

			try
			{
				resultat = goLance_etape2( sEtapFolder +@"\", sNoExt );
				switch ( resultat )
				{
					case 0:		// OK
					{
						return true;
					}
					default:
					{
						LogFile=new StreamWriter( fichierErr,true, System.Text.Encoding.Default );
						LogFile.WriteLine("Résultat du chaînage : "+resultat);
						LogFile.Close();
						return false;
					}
				}
			}
			catch
			{
				return false;
			}
		}


	}
}
