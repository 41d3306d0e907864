/*
 * Shows a dialog that edits the proxy settings held in a GetProxyAddr object built from the
 * application name and key. The constructor fills the address, port and credential boxes from that
 * object. OK calls SaveSettings, which writes the boxes back, and the read-only properties then
 * report the object's values to the caller. The checkbox controls the credentials: clearing it
 * empties and disables the user and password boxes, and the user and password properties return
 * null while it is clear.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CheckForUpdates
{
	public class SetWebProxyForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel pnlAuth;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtProxyPassword;
		private System.Windows.Forms.TextBox txtProxyUser;
		private System.Windows.Forms.CheckBox checkBox1;
		private GetProxyAddr proxyAddr;
		private string appTitle;
		private System.ComponentModel.Container components = null;
		public SetWebProxyForm(String appName, String appKey)
		{
			InitializeComponent();
			appTitle = appName;
			proxyAddr = new GetProxyAddr(appName, appKey);
			if(proxyAddr.PxUrl != null)
			{
				txtAddress.Text = proxyAddr.PxUrl;
				if(proxyAddr.PxPort != null)
				{
					// If the stored address is an empty string, the port box shows 80 whatever
					// port is stored.
					if(txtAddress.Text.Length == 0)
					{
						txtPort.Text = "80";
					}
					else
					{
						txtPort.Text = proxyAddr.PxPort;
					}
				}
				// An empty stored name leaves the box unchecked, so credentials saved as "" by
				// SaveSettings are not shown as in use.
				if(proxyAddr.PxName != null && proxyAddr.PxName.Length > 0)
				{
					checkBox1.Checked = true;
					txtProxyUser.Text = proxyAddr.PxName;
					txtProxyPassword.Text = proxyAddr.PxPassword;
				}
			}
		}
		public String ProxyAddress
		{
			get
			{
				return proxyAddr.PxUrl;
			}
		}
		public String ProxyPort
		{
			get
			{
				return proxyAddr.PxPort;
			}
		}
		public String ProxyUser
		{
			get
			{
				// Reads the stored name, not the text box, so an edit shows here only after OK has
				// saved it.
				if(!(checkBox1.Checked))
				{
					return null;
				}
				else
				{
					return proxyAddr.PxName;
				}
			}
		}
		public String ProxyPassword
		{
			get
			{
				if(!(checkBox1.Checked))
				{
					return null;
				}
				else
				{
					return proxyAddr.PxPassword;
				}
			}
		}
		protected override void Dispose(bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void btnOk_Click(object sender, EventArgs e)
		{
			SaveSettings();
		}
		private void InitializeComponent()
		{
			System.Resources.ResourceManager res = new System.Resources.ResourceManager(typeof(SetWebProxyForm));
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pnlAuth = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtProxyPassword = new System.Windows.Forms.TextBox();
			this.txtProxyUser = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.pnlAuth.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.AccessibleDescription = ((string)(res.GetObject("btnOk.AccessibleDescription")));
			this.btnOk.AccessibleName = ((string)(res.GetObject("btnOk.AccessibleName")));
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("btnOk.Anchor")));
			this.btnOk.BackgroundImage = ((System.Drawing.Image)(res.GetObject("btnOk.BackgroundImage")));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("btnOk.Dock")));
			this.btnOk.Enabled = ((bool)(res.GetObject("btnOk.Enabled")));
			this.btnOk.FlatStyle = ((System.Windows.Forms.FlatStyle)(res.GetObject("btnOk.FlatStyle")));
			this.btnOk.Font = ((System.Drawing.Font)(res.GetObject("btnOk.Font")));
			this.btnOk.Image = ((System.Drawing.Image)(res.GetObject("btnOk.Image")));
			this.btnOk.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("btnOk.ImageAlign")));
			this.btnOk.ImageIndex = ((int)(res.GetObject("btnOk.ImageIndex")));
			this.btnOk.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("btnOk.ImeMode")));
			this.btnOk.Location = ((System.Drawing.Point)(res.GetObject("btnOk.Location")));
			this.btnOk.Name = "btnOk";
			this.btnOk.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("btnOk.RightToLeft")));
			this.btnOk.Size = ((System.Drawing.Size)(res.GetObject("btnOk.Size")));
			this.btnOk.TabIndex = ((int)(res.GetObject("btnOk.TabIndex")));
			this.btnOk.Text = res.GetString("btnOk.Text");
			this.btnOk.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("btnOk.TextAlign")));
			this.btnOk.Visible = ((bool)(res.GetObject("btnOk.Visible")));
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = ((string)(res.GetObject("btnCancel.AccessibleDescription")));
			this.btnCancel.AccessibleName = ((string)(res.GetObject("btnCancel.AccessibleName")));
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("btnCancel.Anchor")));
			this.btnCancel.BackgroundImage = ((System.Drawing.Image)(res.GetObject("btnCancel.BackgroundImage")));
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("btnCancel.Dock")));
			this.btnCancel.Enabled = ((bool)(res.GetObject("btnCancel.Enabled")));
			this.btnCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(res.GetObject("btnCancel.FlatStyle")));
			this.btnCancel.Font = ((System.Drawing.Font)(res.GetObject("btnCancel.Font")));
			this.btnCancel.Image = ((System.Drawing.Image)(res.GetObject("btnCancel.Image")));
			this.btnCancel.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("btnCancel.ImageAlign")));
			this.btnCancel.ImageIndex = ((int)(res.GetObject("btnCancel.ImageIndex")));
			this.btnCancel.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("btnCancel.ImeMode")));
			this.btnCancel.Location = ((System.Drawing.Point)(res.GetObject("btnCancel.Location")));
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("btnCancel.RightToLeft")));
			this.btnCancel.Size = ((System.Drawing.Size)(res.GetObject("btnCancel.Size")));
			this.btnCancel.TabIndex = ((int)(res.GetObject("btnCancel.TabIndex")));
			this.btnCancel.Text = res.GetString("btnCancel.Text");
			this.btnCancel.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("btnCancel.TextAlign")));
			this.btnCancel.Visible = ((bool)(res.GetObject("btnCancel.Visible")));
			// 
			// txtAddress
			// 
			this.txtAddress.AccessibleDescription = ((string)(res.GetObject("txtAddress.AccessibleDescription")));
			this.txtAddress.AccessibleName = ((string)(res.GetObject("txtAddress.AccessibleName")));
			this.txtAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("txtAddress.Anchor")));
			this.txtAddress.AutoSize = ((bool)(res.GetObject("txtAddress.AutoSize")));
			this.txtAddress.BackgroundImage = ((System.Drawing.Image)(res.GetObject("txtAddress.BackgroundImage")));
			this.txtAddress.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("txtAddress.Dock")));
			this.txtAddress.Enabled = ((bool)(res.GetObject("txtAddress.Enabled")));
			this.txtAddress.Font = ((System.Drawing.Font)(res.GetObject("txtAddress.Font")));
			this.txtAddress.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("txtAddress.ImeMode")));
			this.txtAddress.Location = ((System.Drawing.Point)(res.GetObject("txtAddress.Location")));
			this.txtAddress.MaxLength = ((int)(res.GetObject("txtAddress.MaxLength")));
			this.txtAddress.Multiline = ((bool)(res.GetObject("txtAddress.Multiline")));
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.PasswordChar = ((char)(res.GetObject("txtAddress.PasswordChar")));
			this.txtAddress.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("txtAddress.RightToLeft")));
			this.txtAddress.ScrollBars = ((System.Windows.Forms.ScrollBars)(res.GetObject("txtAddress.ScrollBars")));
			this.txtAddress.Size = ((System.Drawing.Size)(res.GetObject("txtAddress.Size")));
			this.txtAddress.TabIndex = ((int)(res.GetObject("txtAddress.TabIndex")));
			this.txtAddress.Text = res.GetString("txtAddress.Text");
			this.txtAddress.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(res.GetObject("txtAddress.TextAlign")));
			this.txtAddress.Visible = ((bool)(res.GetObject("txtAddress.Visible")));
			this.txtAddress.WordWrap = ((bool)(res.GetObject("txtAddress.WordWrap")));
			this.txtAddress.Validating += new System.ComponentModel.CancelEventHandler(this.txtAddress_Validating);
			// 
			// txtPort
			// 
			this.txtPort.AccessibleDescription = ((string)(res.GetObject("txtPort.AccessibleDescription")));
			this.txtPort.AccessibleName = ((string)(res.GetObject("txtPort.AccessibleName")));
			this.txtPort.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("txtPort.Anchor")));
			this.txtPort.AutoSize = ((bool)(res.GetObject("txtPort.AutoSize")));
			this.txtPort.BackgroundImage = ((System.Drawing.Image)(res.GetObject("txtPort.BackgroundImage")));
			this.txtPort.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("txtPort.Dock")));
			this.txtPort.Enabled = ((bool)(res.GetObject("txtPort.Enabled")));
			this.txtPort.Font = ((System.Drawing.Font)(res.GetObject("txtPort.Font")));
			this.txtPort.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("txtPort.ImeMode")));
			this.txtPort.Location = ((System.Drawing.Point)(res.GetObject("txtPort.Location")));
			this.txtPort.MaxLength = ((int)(res.GetObject("txtPort.MaxLength")));
			this.txtPort.Multiline = ((bool)(res.GetObject("txtPort.Multiline")));
			this.txtPort.Name = "txtPort";
			this.txtPort.PasswordChar = ((char)(res.GetObject("txtPort.PasswordChar")));
			this.txtPort.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("txtPort.RightToLeft")));
			this.txtPort.ScrollBars = ((System.Windows.Forms.ScrollBars)(res.GetObject("txtPort.ScrollBars")));
			this.txtPort.Size = ((System.Drawing.Size)(res.GetObject("txtPort.Size")));
			this.txtPort.TabIndex = ((int)(res.GetObject("txtPort.TabIndex")));
			this.txtPort.Text = res.GetString("txtPort.Text");
			this.txtPort.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(res.GetObject("txtPort.TextAlign")));
			this.txtPort.Visible = ((bool)(res.GetObject("txtPort.Visible")));
			this.txtPort.WordWrap = ((bool)(res.GetObject("txtPort.WordWrap")));
			// 
			// label1
			// 
			this.label1.AccessibleDescription = ((string)(res.GetObject("label1.AccessibleDescription")));
			this.label1.AccessibleName = ((string)(res.GetObject("label1.AccessibleName")));
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(res.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(res.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(res.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(res.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(res.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(res.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(res.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(res.GetObject("label1.TabIndex")));
			this.label1.Text = res.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(res.GetObject("label1.Visible")));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = ((string)(res.GetObject("label2.AccessibleDescription")));
			this.label2.AccessibleName = ((string)(res.GetObject("label2.AccessibleName")));
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("label2.Anchor")));
			this.label2.AutoSize = ((bool)(res.GetObject("label2.AutoSize")));
			this.label2.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("label2.Dock")));
			this.label2.Enabled = ((bool)(res.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(res.GetObject("label2.Font")));
			this.label2.Image = ((System.Drawing.Image)(res.GetObject("label2.Image")));
			this.label2.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label2.ImageAlign")));
			this.label2.ImageIndex = ((int)(res.GetObject("label2.ImageIndex")));
			this.label2.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("label2.ImeMode")));
			this.label2.Location = ((System.Drawing.Point)(res.GetObject("label2.Location")));
			this.label2.Name = "label2";
			this.label2.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("label2.RightToLeft")));
			this.label2.Size = ((System.Drawing.Size)(res.GetObject("label2.Size")));
			this.label2.TabIndex = ((int)(res.GetObject("label2.TabIndex")));
			this.label2.Text = res.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(res.GetObject("label2.Visible")));
			// 
			// pnlAuth
			// 
			this.pnlAuth.AccessibleDescription = ((string)(res.GetObject("pnlAuth.AccessibleDescription")));
			this.pnlAuth.AccessibleName = ((string)(res.GetObject("pnlAuth.AccessibleName")));
			this.pnlAuth.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("pnlAuth.Anchor")));
			this.pnlAuth.AutoScroll = ((bool)(res.GetObject("pnlAuth.AutoScroll")));
			this.pnlAuth.AutoScrollMargin = ((System.Drawing.Size)(res.GetObject("pnlAuth.AutoScrollMargin")));
			this.pnlAuth.AutoScrollMinSize = ((System.Drawing.Size)(res.GetObject("pnlAuth.AutoScrollMinSize")));
			this.pnlAuth.BackgroundImage = ((System.Drawing.Image)(res.GetObject("pnlAuth.BackgroundImage")));
			this.pnlAuth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlAuth.Controls.Add(this.label4);
			this.pnlAuth.Controls.Add(this.label3);
			this.pnlAuth.Controls.Add(this.txtProxyPassword);
			this.pnlAuth.Controls.Add(this.txtProxyUser);
			this.pnlAuth.Controls.Add(this.checkBox1);
			this.pnlAuth.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("pnlAuth.Dock")));
			this.pnlAuth.Enabled = ((bool)(res.GetObject("pnlAuth.Enabled")));
			this.pnlAuth.Font = ((System.Drawing.Font)(res.GetObject("pnlAuth.Font")));
			this.pnlAuth.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("pnlAuth.ImeMode")));
			this.pnlAuth.Location = ((System.Drawing.Point)(res.GetObject("pnlAuth.Location")));
			this.pnlAuth.Name = "pnlAuth";
			this.pnlAuth.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("pnlAuth.RightToLeft")));
			this.pnlAuth.Size = ((System.Drawing.Size)(res.GetObject("pnlAuth.Size")));
			this.pnlAuth.TabIndex = ((int)(res.GetObject("pnlAuth.TabIndex")));
			this.pnlAuth.Text = res.GetString("pnlAuth.Text");
			this.pnlAuth.Visible = ((bool)(res.GetObject("pnlAuth.Visible")));
			// 
			// label4
			// 
			this.label4.AccessibleDescription = ((string)(res.GetObject("label4.AccessibleDescription")));
			this.label4.AccessibleName = ((string)(res.GetObject("label4.AccessibleName")));
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("label4.Anchor")));
			this.label4.AutoSize = ((bool)(res.GetObject("label4.AutoSize")));
			this.label4.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("label4.Dock")));
			this.label4.Enabled = ((bool)(res.GetObject("label4.Enabled")));
			this.label4.Font = ((System.Drawing.Font)(res.GetObject("label4.Font")));
			this.label4.Image = ((System.Drawing.Image)(res.GetObject("label4.Image")));
			this.label4.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label4.ImageAlign")));
			this.label4.ImageIndex = ((int)(res.GetObject("label4.ImageIndex")));
			this.label4.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("label4.ImeMode")));
			this.label4.Location = ((System.Drawing.Point)(res.GetObject("label4.Location")));
			this.label4.Name = "label4";
			this.label4.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("label4.RightToLeft")));
			this.label4.Size = ((System.Drawing.Size)(res.GetObject("label4.Size")));
			this.label4.TabIndex = ((int)(res.GetObject("label4.TabIndex")));
			this.label4.Text = res.GetString("label4.Text");
			this.label4.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label4.TextAlign")));
			this.label4.Visible = ((bool)(res.GetObject("label4.Visible")));
			// 
			// label3
			// 
			this.label3.AccessibleDescription = ((string)(res.GetObject("label3.AccessibleDescription")));
			this.label3.AccessibleName = ((string)(res.GetObject("label3.AccessibleName")));
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("label3.Anchor")));
			this.label3.AutoSize = ((bool)(res.GetObject("label3.AutoSize")));
			this.label3.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("label3.Dock")));
			this.label3.Enabled = ((bool)(res.GetObject("label3.Enabled")));
			this.label3.Font = ((System.Drawing.Font)(res.GetObject("label3.Font")));
			this.label3.Image = ((System.Drawing.Image)(res.GetObject("label3.Image")));
			this.label3.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label3.ImageAlign")));
			this.label3.ImageIndex = ((int)(res.GetObject("label3.ImageIndex")));
			this.label3.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("label3.ImeMode")));
			this.label3.Location = ((System.Drawing.Point)(res.GetObject("label3.Location")));
			this.label3.Name = "label3";
			this.label3.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("label3.RightToLeft")));
			this.label3.Size = ((System.Drawing.Size)(res.GetObject("label3.Size")));
			this.label3.TabIndex = ((int)(res.GetObject("label3.TabIndex")));
			this.label3.Text = res.GetString("label3.Text");
			this.label3.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("label3.TextAlign")));
			this.label3.Visible = ((bool)(res.GetObject("label3.Visible")));
			// 
			// txtProxyPassword
			// 
			this.txtProxyPassword.AccessibleDescription = ((string)(res.GetObject("txtProxyPassword.AccessibleDescription")));
			this.txtProxyPassword.AccessibleName = ((string)(res.GetObject("txtProxyPassword.AccessibleName")));
			this.txtProxyPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("txtProxyPassword.Anchor")));
			this.txtProxyPassword.AutoSize = ((bool)(res.GetObject("txtProxyPassword.AutoSize")));
			this.txtProxyPassword.BackgroundImage = ((System.Drawing.Image)(res.GetObject("txtProxyPassword.BackgroundImage")));
			this.txtProxyPassword.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("txtProxyPassword.Dock")));
			this.txtProxyPassword.Enabled = ((bool)(res.GetObject("txtProxyPassword.Enabled")));
			this.txtProxyPassword.Font = ((System.Drawing.Font)(res.GetObject("txtProxyPassword.Font")));
			this.txtProxyPassword.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("txtProxyPassword.ImeMode")));
			this.txtProxyPassword.Location = ((System.Drawing.Point)(res.GetObject("txtProxyPassword.Location")));
			this.txtProxyPassword.MaxLength = ((int)(res.GetObject("txtProxyPassword.MaxLength")));
			this.txtProxyPassword.Multiline = ((bool)(res.GetObject("txtProxyPassword.Multiline")));
			this.txtProxyPassword.Name = "txtProxyPassword";
			this.txtProxyPassword.PasswordChar = ((char)(res.GetObject("txtProxyPassword.PasswordChar")));
			this.txtProxyPassword.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("txtProxyPassword.RightToLeft")));
			this.txtProxyPassword.ScrollBars = ((System.Windows.Forms.ScrollBars)(res.GetObject("txtProxyPassword.ScrollBars")));
			this.txtProxyPassword.Size = ((System.Drawing.Size)(res.GetObject("txtProxyPassword.Size")));
			this.txtProxyPassword.TabIndex = ((int)(res.GetObject("txtProxyPassword.TabIndex")));
			this.txtProxyPassword.Text = res.GetString("txtProxyPassword.Text");
			this.txtProxyPassword.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(res.GetObject("txtProxyPassword.TextAlign")));
			this.txtProxyPassword.Visible = ((bool)(res.GetObject("txtProxyPassword.Visible")));
			this.txtProxyPassword.WordWrap = ((bool)(res.GetObject("txtProxyPassword.WordWrap")));
			// 
			// txtProxyUser
			// 
			this.txtProxyUser.AccessibleDescription = ((string)(res.GetObject("txtProxyUser.AccessibleDescription")));
			this.txtProxyUser.AccessibleName = ((string)(res.GetObject("txtProxyUser.AccessibleName")));
			this.txtProxyUser.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("txtProxyUser.Anchor")));
			this.txtProxyUser.AutoSize = ((bool)(res.GetObject("txtProxyUser.AutoSize")));
			this.txtProxyUser.BackgroundImage = ((System.Drawing.Image)(res.GetObject("txtProxyUser.BackgroundImage")));
			this.txtProxyUser.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("txtProxyUser.Dock")));
			this.txtProxyUser.Enabled = ((bool)(res.GetObject("txtProxyUser.Enabled")));
			this.txtProxyUser.Font = ((System.Drawing.Font)(res.GetObject("txtProxyUser.Font")));
			this.txtProxyUser.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("txtProxyUser.ImeMode")));
			this.txtProxyUser.Location = ((System.Drawing.Point)(res.GetObject("txtProxyUser.Location")));
			this.txtProxyUser.MaxLength = ((int)(res.GetObject("txtProxyUser.MaxLength")));
			this.txtProxyUser.Multiline = ((bool)(res.GetObject("txtProxyUser.Multiline")));
			this.txtProxyUser.Name = "txtProxyUser";
			this.txtProxyUser.PasswordChar = ((char)(res.GetObject("txtProxyUser.PasswordChar")));
			this.txtProxyUser.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("txtProxyUser.RightToLeft")));
			this.txtProxyUser.ScrollBars = ((System.Windows.Forms.ScrollBars)(res.GetObject("txtProxyUser.ScrollBars")));
			this.txtProxyUser.Size = ((System.Drawing.Size)(res.GetObject("txtProxyUser.Size")));
			this.txtProxyUser.TabIndex = ((int)(res.GetObject("txtProxyUser.TabIndex")));
			this.txtProxyUser.Text = res.GetString("txtProxyUser.Text");
			this.txtProxyUser.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(res.GetObject("txtProxyUser.TextAlign")));
			this.txtProxyUser.Visible = ((bool)(res.GetObject("txtProxyUser.Visible")));
			this.txtProxyUser.WordWrap = ((bool)(res.GetObject("txtProxyUser.WordWrap")));
			// 
			// checkBox1
			// 
			this.checkBox1.AccessibleDescription = ((string)(res.GetObject("checkBox1.AccessibleDescription")));
			this.checkBox1.AccessibleName = ((string)(res.GetObject("checkBox1.AccessibleName")));
			this.checkBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(res.GetObject("checkBox1.Anchor")));
			this.checkBox1.Appearance = ((System.Windows.Forms.Appearance)(res.GetObject("checkBox1.Appearance")));
			this.checkBox1.BackgroundImage = ((System.Drawing.Image)(res.GetObject("checkBox1.BackgroundImage")));
			this.checkBox1.CheckAlign = ((System.Drawing.ContentAlignment)(res.GetObject("checkBox1.CheckAlign")));
			this.checkBox1.Dock = ((System.Windows.Forms.DockStyle)(res.GetObject("checkBox1.Dock")));
			this.checkBox1.Enabled = ((bool)(res.GetObject("checkBox1.Enabled")));
			this.checkBox1.FlatStyle = ((System.Windows.Forms.FlatStyle)(res.GetObject("checkBox1.FlatStyle")));
			this.checkBox1.Font = ((System.Drawing.Font)(res.GetObject("checkBox1.Font")));
			this.checkBox1.Image = ((System.Drawing.Image)(res.GetObject("checkBox1.Image")));
			this.checkBox1.ImageAlign = ((System.Drawing.ContentAlignment)(res.GetObject("checkBox1.ImageAlign")));
			this.checkBox1.ImageIndex = ((int)(res.GetObject("checkBox1.ImageIndex")));
			this.checkBox1.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("checkBox1.ImeMode")));
			this.checkBox1.Location = ((System.Drawing.Point)(res.GetObject("checkBox1.Location")));
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("checkBox1.RightToLeft")));
			this.checkBox1.Size = ((System.Drawing.Size)(res.GetObject("checkBox1.Size")));
			this.checkBox1.TabIndex = ((int)(res.GetObject("checkBox1.TabIndex")));
			this.checkBox1.Text = res.GetString("checkBox1.Text");
			this.checkBox1.TextAlign = ((System.Drawing.ContentAlignment)(res.GetObject("checkBox1.TextAlign")));
			this.checkBox1.Visible = ((bool)(res.GetObject("checkBox1.Visible")));
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// SetWebProxyForm
			// 
			this.AcceptButton = this.btnOk;
			this.AccessibleDescription = ((string)(res.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(res.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(res.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(res.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(res.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(res.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(res.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(res.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pnlAuth);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Enabled = ((bool)(res.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(res.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(res.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(res.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(res.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(res.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(res.GetObject("$this.MinimumSize")));
			this.Name = "SetWebProxyForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(res.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(res.GetObject("$this.StartPosition")));
			this.Text = res.GetString("$this.Text");
			this.pnlAuth.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private void SaveSettings()
		{
			// Text not starting with "http:" is not stored, and the earlier address stays.
			if(txtAddress.Text.StartsWith("http:"))
			{
				proxyAddr.PxUrl = txtAddress.Text;
			}
			// An empty port is saved as "80".
			if(txtPort.Text.Length > 0)
			{
				proxyAddr.PxPort = txtPort.Text;
			}
			else
			{
				proxyAddr.PxPort = "80";
			}
			if(checkBox1.Checked)
			{
				// While checked, an empty user or password box keeps the value already stored.
				if(txtProxyUser.Text.Length > 0)
				{
					proxyAddr.PxName = txtProxyUser.Text;
				}
				if(txtProxyPassword.Text.Length > 0)
				{
					proxyAddr.PxPassword = txtProxyPassword.Text;
				}
			}
			else
			{
				proxyAddr.PxName = "";
				proxyAddr.PxPassword = "";
			}
		}
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if(checkBox1.Checked)
			{
				txtProxyUser.Enabled = true;
				txtProxyPassword.Enabled = true;
			}
			else
			{
				txtProxyUser.Enabled = false;
				txtProxyPassword.Enabled = false;
				txtProxyUser.Text = "";
				txtProxyPassword.Text = "";
			}
		}
		private void txtAddress_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Setting Cancel keeps focus in the address box. Cancel has CausesValidation off, so
			// it can still close the form.
			if(!txtAddress.Text.StartsWith("http://"))
			{
				e.Cancel = true;
				txtAddress.SelectAll();
				MessageBox.Show(this, "", appTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
