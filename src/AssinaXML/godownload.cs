/*
 * Clears any earlier download files from a fixed folder on load, then starts an asynchronous
 * download over TLS 1.2 whose progress drives the bar. When it completes without cancellation or
 * error, the archive is renamed to an executable name and the form closes with a Cancel result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace AssinaXML
{
	public class godownload : Form
	{
		private IContainer components;
		private ProgressBar progressBar1;

		public godownload()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Deleting both files first lets the later MoveTo succeed, since it fails when the target
		/// already exists.
		/// </summary>
		private void godownload_Load(object sender, EventArgs e)
		{
			if (File.Exists("C:\\Dordavio Smartoffice\\a.zip"))
			{
				File.Delete("C:\\Dordavio Smartoffice\\a.zip");
			}
			if (File.Exists("C:\\Dordavio Smartoffice\\atualizar.exe"))
			{
				File.Delete("C:\\Dordavio Smartoffice\\atualizar.exe");
			}
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			// Only errors raised while starting the download land here; transfer failures arrive
			// later in DownloadFileCompleted through e.Error.
			try
			{
				using (WebClient webClient = new WebClient())
				{
					webClient.DownloadFileCompleted += DownloadFileCompleted;
					webClient.DownloadProgressChanged += wc_DownloadProgressChanged;
					Uri address = new Uri("https://www.updates.example/a.zip");
					webClient.DownloadFileAsync(address, "C:\\Dordavio Smartoffice\\a.zip");
				}
			}
			catch (Exception)
			{
				MessageBox.Show("FAT");
			}
		}

		private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// ProgressPercentage runs 0 to 100, matching the bar's default range.
			progressBar1.Value = e.ProgressPercentage;
		}

		private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Cancelled and failed downloads return early, so no rename happens.
			if (e.Cancelled)
			{
				MessageBox.Show("DOWNLOAD FOI CANCELADO");
				return;
			}
			if (e.Error != null)
			{
				MessageBox.Show("ERRO AO TENTAR BAIXAR A ATUALIZACAO:\r\n" + e.Error.Message);
				return;
			}
			FileInfo fileInfo = new FileInfo("C:\\Dordavio Smartoffice\\a.zip");
			fileInfo.MoveTo("C:\\dordavio smartoffice\\atualizar.exe");
			base.DialogResult = DialogResult.Cancel;
			Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(114, 190);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(593, 55);
			this.progressBar1.TabIndex = 0;
			this.progressBar1.Value = 1;
			// 
			// godownload
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "godownload";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Aguarde, baixando versão...";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.godownload_Load);
			this.ResumeLayout(false);

		}
	}
}
