namespace RouterBypasser
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.bt_Punch = new System.Windows.Forms.Button();
            this.bt_Ping = new System.Windows.Forms.Button();
            this.tb_IP = new System.Windows.Forms.TextBox();
            this.listBox_Messages = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // bt_Punch
            // 
            this.bt_Punch.Location = new System.Drawing.Point(124, 12);
            this.bt_Punch.Name = "bt_Punch";
            this.bt_Punch.Size = new System.Drawing.Size(75, 23);
            this.bt_Punch.TabIndex = 0;
            this.bt_Punch.Text = "Connect";
            this.bt_Punch.UseVisualStyleBackColor = true;
            this.bt_Punch.Click += new System.EventHandler(this.bt_Punch_Click);
            // 
            // bt_Ping
            // 
            this.bt_Ping.Location = new System.Drawing.Point(205, 12);
            this.bt_Ping.Name = "bt_Ping";
            this.bt_Ping.Size = new System.Drawing.Size(75, 23);
            this.bt_Ping.TabIndex = 1;
            this.bt_Ping.Text = "Ping";
            this.bt_Ping.UseVisualStyleBackColor = true;
            this.bt_Ping.Click += new System.EventHandler(this.bt_Ping_Click);
            // 
            // tb_IP
            // 
            this.tb_IP.Location = new System.Drawing.Point(12, 14);
            this.tb_IP.Name = "tb_IP";
            this.tb_IP.Size = new System.Drawing.Size(106, 20);
            this.tb_IP.TabIndex = 3;
            this.tb_IP.Text = "127.0.0.1";
            // 
            // listBox_Messages
            // 
            this.listBox_Messages.FormattingEnabled = true;
            this.listBox_Messages.Location = new System.Drawing.Point(12, 41);
            this.listBox_Messages.Name = "listBox_Messages";
            this.listBox_Messages.Size = new System.Drawing.Size(268, 212);
            this.listBox_Messages.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.listBox_Messages);
            this.Controls.Add(this.tb_IP);
            this.Controls.Add(this.bt_Ping);
            this.Controls.Add(this.bt_Punch);
            this.Name = "Form1";
            this.Text = " Router Bypasser (test)";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button bt_Punch;
        private System.Windows.Forms.Button bt_Ping;
        private System.Windows.Forms.TextBox tb_IP;
        private System.Windows.Forms.ListBox listBox_Messages;
    }
}
