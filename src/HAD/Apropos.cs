/*
 * An "About" dialog. On load, it shows the product name with the last word of the configured
 * version string, then reads the first XML file in the "sys" folder next to the executable for
 * three text values. Those values become the targets of the three link labels. A click on any link
 * marks it visited and passes its stored target to Util.Ouvre.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml;

namespace HAD
{
	/// <summary>
	/// Fenêtre "A propos".
	/// </summary>
	public class Apropos : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lbRef;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lbRef1;
		private System.Windows.Forms.Label lbRef2;
		private System.Windows.Forms.LinkLabel lkSite;
		private System.Windows.Forms.LinkLabel lkSupport;
		private System.Windows.Forms.LinkLabel lkDemo;
		private System.Windows.Forms.GroupBox gbRef;
		private System.Windows.Forms.Label lbDemo;
		/// <summary>
		/// Stays null unless designer code assigns it, so Dispose checks it before disposing.
		/// </summary>
		private System.ComponentModel.Container components = null;
		

		public Apropos() // Constructeur
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Méthode Dispose substituée pour nettoyer la liste des composants.
		/// </summary>
		protected override void Dispose( bool disposing )
		
			{

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Apropos));
			this.btnOK = new System.Windows.Forms.Button();
			this.lbRef = new System.Windows.Forms.Label();
			this.lblProduct = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lkSite = new System.Windows.Forms.LinkLabel();
			this.lbRef1 = new System.Windows.Forms.Label();
			this.lbRef2 = new System.Windows.Forms.Label();
			this.lkSupport = new System.Windows.Forms.LinkLabel();
			this.lkDemo = new System.Windows.Forms.LinkLabel();
			this.gbRef = new System.Windows.Forms.GroupBox();
			this.lbDemo = new System.Windows.Forms.Label();
			this.gbRef.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(408, 296);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lbRef
			// 
			this.lbRef.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef.Location = new System.Drawing.Point(16, 96);
			this.lbRef.Name = "lbRef";
			this.lbRef.Size = new System.Drawing.Size(208, 88);
			this.lbRef.TabIndex = 3;
			this.lbRef.Text = "Pour tout problème concernant ce logiciel ne pouvant être résolu après lecture du" +
				" manuel d\'utilisation, veuillez contacter le support technique de l\'QUATEVIA : ";
			this.lbRef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProduct.ForeColor = System.Drawing.Color.Navy;
			this.lblProduct.Location = new System.Drawing.Point(224, 24);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(248, 32);
			this.lblProduct.TabIndex = 4;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(8, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(100, 63);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox2.TabIndex = 5;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(120, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(72, 64);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// lkSite
			// 
			this.lkSite.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSite.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSite.Location = new System.Drawing.Point(8, 312);
			this.lkSite.Name = "lkSite";
			this.lkSite.Size = new System.Drawing.Size(280, 16);
			this.lkSite.TabIndex = 7;
			this.lkSite.TabStop = true;
			this.lkSite.Text = "Dernières nouvelles du PMSI (site de l\' QUATEVIA )";
			this.lkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSite_LinkClicked);
			// 
			// lbRef1
			// 
			this.lbRef1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbRef1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef1.Location = new System.Drawing.Point(16, 192);
			this.lbRef1.Name = "lbRef1";
			this.lbRef1.Size = new System.Drawing.Size(208, 40);
			this.lbRef1.TabIndex = 8;
			this.lbRef1.Text = "par téléphone au 01 23 45 67 89 (de 9h à 12h)";
			this.lbRef1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbRef2
			// 
			this.lbRef2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbRef2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef2.Location = new System.Drawing.Point(16, 240);
			this.lbRef2.Name = "lbRef2";
			this.lbRef2.Size = new System.Drawing.Size(208, 32);
			this.lbRef2.TabIndex = 9;
			this.lbRef2.Text = "ou par courrier électronique à :";
			this.lbRef2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lkSupport
			// 
			this.lkSupport.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSupport.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSupport.Location = new System.Drawing.Point(16, 272);
			this.lkSupport.Name = "lkSupport";
			this.lkSupport.Size = new System.Drawing.Size(208, 23);
			this.lkSupport.TabIndex = 10;
			this.lkSupport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lkSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSupport_LinkClicked);
			// 
			// lkDemo
			// 
			this.lkDemo.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkDemo.Location = new System.Drawing.Point(8, 80);
			this.lkDemo.Name = "lkDemo";
			this.lkDemo.Size = new System.Drawing.Size(216, 23);
			this.lkDemo.TabIndex = 12;
			this.lkDemo.TabStop = true;
			this.lkDemo.Text = "Aller voir ...";
			this.lkDemo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkDemo_LinkClicked);
			// 
			// gbRef
			// 
			this.gbRef.Controls.Add(this.lbDemo);
			this.gbRef.Controls.Add(this.lkDemo);
			this.gbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gbRef.Location = new System.Drawing.Point(240, 88);
			this.gbRef.Name = "gbRef";
			this.gbRef.Size = new System.Drawing.Size(248, 112);
			this.gbRef.TabIndex = 13;
			this.gbRef.TabStop = false;
			this.gbRef.Text = "INFOS";
			// 
			// lbDemo
			// 
			this.lbDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbDemo.Location = new System.Drawing.Point(8, 16);
			this.lbDemo.Name = "lbDemo";
			this.lbDemo.Size = new System.Drawing.Size(232, 64);
			this.lbDemo.TabIndex = 13;
			this.lbDemo.Text = "Des informations sur l\'hospitalisation à domicile vous attendent sur le site de l" +
				"\'QUATEVIA";
			// 
			// Apropos
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(173)), ((System.Byte)(168)), ((System.Byte)(240)));
			this.ClientSize = new System.Drawing.Size(504, 334);
			this.Controls.Add(this.gbRef);
			this.Controls.Add(this.lkSupport);
			this.Controls.Add(this.lbRef2);
			this.Controls.Add(this.lbRef1);
			this.Controls.Add(this.lkSite);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lbRef);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Apropos";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "A propos";
			this.Load += new System.EventHandler(this.Apropos_Load);
			this.gbRef.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Apropos_Load(object sender, System.EventArgs e)
		{
			string sVersion;
			// Only the last space-separated token of the returned string is shown, so a string
			// with no spaces is used whole.
			Routines.RecupVersionCfg( out sVersion );
			// PAPRICA V7.9.0.0
			String[] textVersion = sVersion.Split( ' ' );

			// Read the AssemblyName from the current application
			this.lblProduct.Text = Application.ProductName + " " + textVersion[textVersion.Length-1];
			
			InitializeMyLinkLabel();
		}


		private void InitializeMyLinkLabel()
		{
			string mail = "", mes = "", site = "";
			string path=Application.ExecutablePath;
			FileInfo fi = new FileInfo(path);
			DirectoryInfo dir = new DirectoryInfo(fi.DirectoryName + "\\sys");

			// Only the first file in the returned array is read, even when the folder holds
			// several XML files.
			FileInfo[] finfo = dir.GetFiles("*.xml"); 

			XmlTextReader objetRead=new XmlTextReader(finfo[0].FullName);
			// With no resolver, external DTDs or entities that the file names are not fetched
			// while it is parsed.
			objetRead.XmlResolver = null;
			try
			{
				while(objetRead.Read())
				{

					// Lecture adresse mail ,pour support
					if(objetRead.Name=="mail_support" &&
						objetRead.NodeType==XmlNodeType.Element)
					{
						// Read moves from the start tag to its text node, whose Value is the
						// element's content; an empty element leaves the end tag here, whose Value
						// is empty.
						objetRead.Read();
						mail=objetRead.Value.Trim(); 
					}

					// Lecture adresse pour infos
					if(objetRead.Name=="adresse_info" &&
						objetRead.NodeType==XmlNodeType.Element)
					{
						objetRead.Read();
						mes=objetRead.Value.Trim(); 
					}

					// Lecture adresse QUATEVIA
					if(objetRead.Name=="adresse_quatevia_PMSI" &&
						objetRead.NodeType==XmlNodeType.Element)
					{
						objetRead.Read();
						site=objetRead.Value.Trim(); 
					}

				}

			}
			catch
			{
				// Values read before the error are kept and the rest stay empty, and the links
				// below are still built from them.
				MessageBox.Show("Une erreur s'est produite lors de la lecture du fichier de configuration : config.xml","Problème de lecture du fichier de configuration",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			objetRead.Close();


			// The whole label text becomes one link whose LinkData holds the target; the click
			// handlers read it back from e.Link.
			lkSite.Links.Add(0, this.lkSite.Text.Length, site);
			this.lkSupport.Text=mail;
			// The label shows the bare address, while the link target gets the mailto: prefix.
			lkSupport.Links.Add(0, lkSupport.Text.Length, "mailto:" + mail);
			lkDemo.Links.Add(0, lkDemo.Text.Length, mes);
		}

		/// <summary>
		/// All three handlers share one pattern: find the clicked link in their own label, flag it
		/// visited, then open its LinkData string.
		/// </summary>
		private void lkSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Déterminer si le lien à déjà été consulter
			lkSite.Links[lkSite.Links.IndexOf(e.Link)].Visited = true;
			
			// Afficher le lien
			Utilite.Util.Ouvre(e.Link.LinkData.ToString());
		}
		private void lkSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Déterminer si le lien à déjà été consulter
			lkSupport.Links[lkSupport.Links.IndexOf(e.Link)].Visited = true;
			
			// Afficher le lien
			Utilite.Util.Ouvre(e.Link.LinkData.ToString());
		}
		private void lkDemo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Déterminer si le lien à déjà été consulter
			lkDemo.Links[lkDemo.Links.IndexOf(e.Link)].Visited = true;
			
			// Afficher le lien
			Utilite.Util.Ouvre(e.Link.LinkData.ToString());
		}


	}
}
