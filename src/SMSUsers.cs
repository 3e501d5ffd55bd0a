/*
 * Lets the user edit the SMS account and password stored in the config file and shows that
 * account's remaining balance from the gateway. Loading reads both values through GetXml and
 * saving writes them through SaveXml; both paths then call bangding to refresh the balance label
 * DelADDate. Errors while loading or saving appear in a message box, while a failed balance
 * request only leaves the label empty.
 */
using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;

namespace fenvobex
{
    public class SMSUsers : System.Windows.Forms.Form
    {
        /// <summary>
        /// 调用接口类
        /// </summary>
        private BRILEBEX BRILEBEX = new BRILEBEX();
        public SMSUsers()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both values are trimmed before saving; if the first SaveXml throws, the second never
        /// runs. The balance is refreshed only after both saves succeed, so the label matches the
        /// account just saved.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                this.BRILEBEX.SaveXml("SMS/SMS_User", SMS_User.Text.Trim());
                this.BRILEBEX.SaveXml("SMS/SMS_Pass", SMS_Pass.Text.Trim());
                bangding();
                System.Windows.Forms.MessageBox.Show("恭喜您，六台阶短信账号信息保存成功。", "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show("保存失败，原因如下：\n" + err.ToString(), "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SMSUsers_Load(object sender, EventArgs e)
        {
            try
            {
                // Clears the design-time sample text so no balance shows before the request
                // answers.
                DelADDate.Text = "";
                SMS_User.Text = this.BRILEBEX.GetXml("SMS/SMS_User");
                SMS_Pass.Text = this.BRILEBEX.GetXml("SMS/SMS_Pass");
                bangding();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show("获取失败，原因如下：\n" + err.ToString(), "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// 动态绑定短信账号余额
        /// </summary>
        private void bangding()
        {
            try
            {
                DelADDate.Text = "";
                // A request is made only when both trimmed fields are non-empty.
                if (!(SMS_User.Text.Trim().Length <= 0 || SMS_Pass.Text.Trim().Length <= 0))
                {
                    // Values are URL-encoded so that characters such as + and = in a password
                    // survive form encoding, e.g. "pass+word=1" is sent as "pass%2Bword%3D1".
                    string UserSMS = this.BRILEBEX.PostRequestData("http://ws.sms-gateway.example/EmailSend_Service.aspx", "Cate=3&User=" + WebUtility.UrlEncode(SMS_User.Text.Trim()) + "&Pass=" + WebUtility.UrlEncode(SMS_Pass.Text.Trim()));//获取用户剩余数量
                    // The reply body is shown unchanged inside the brackets, e.g. a reply of "7"
                    // gives "剩余数量：【7】".
                    DelADDate.Text = "剩余数量：【" + UserSMS + "】";
                }
                else
                {
                    DelADDate.Text = "";
                }
            }
            catch
            {
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires button2 to the save handler and the form's Load event to SMSUsers_Load, which
        /// fills the fields from the config file.
        /// </summary>
        private void InitializeComponent()
        {
            this.button2 = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.G2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.DelADDate = new System.Windows.Forms.Label();
            this.SMS_Pass = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SMS_User = new System.Windows.Forms.TextBox();
            this.G2.SuspendLayout();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button2.Location = new System.Drawing.Point(283, 139);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 50;
            this.button2.Text = " 保 存 ";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label8.Location = new System.Drawing.Point(12, 9);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(344, 17);
            this.label8.TabIndex = 49;
            this.label8.Text = "短信发送账号需要通过六台阶官网开通，详情请登录官网了解。";
            // 
            // G2
            // 
            this.G2.Controls.Add(this.label4);
            this.G2.Controls.Add(this.label2);
            this.G2.Controls.Add(this.DelADDate);
            this.G2.Controls.Add(this.SMS_Pass);
            this.G2.Controls.Add(this.label1);
            this.G2.Controls.Add(this.label3);
            this.G2.Controls.Add(this.SMS_User);
            this.G2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.G2.Location = new System.Drawing.Point(14, 37);
            this.G2.Name = "G2";
            this.G2.Size = new System.Drawing.Size(344, 96);
            this.G2.TabIndex = 48;
            this.G2.TabStop = false;
            this.G2.Text = "六台阶官网会员登录信息";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(199, 47);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(128, 17);
            this.label4.TabIndex = 32;
            this.label4.Text = "填写该手机收到的密码";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(199, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(128, 17);
            this.label2.TabIndex = 31;
            this.label2.Text = "填写您的开户手机号码";
            // 
            // DelADDate
            // 
            this.DelADDate.AutoSize = true;
            this.DelADDate.Location = new System.Drawing.Point(20, 73);
            this.DelADDate.Name = "DelADDate";
            this.DelADDate.Size = new System.Drawing.Size(96, 17);
            this.DelADDate.TabIndex = 30;
            this.DelADDate.Text = "剩余数量：8950";
            // 
            // SMS_Pass
            // 
            this.SMS_Pass.Location = new System.Drawing.Point(88, 43);
            this.SMS_Pass.Name = "SMS_Pass";
            this.SMS_Pass.PasswordChar = '*';
            this.SMS_Pass.Size = new System.Drawing.Size(104, 23);
            this.SMS_Pass.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 17);
            this.label1.TabIndex = 25;
            this.label1.Text = "发送密码：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 17);
            this.label3.TabIndex = 29;
            this.label3.Text = "短信账号：";
            // 
            // SMS_User
            // 
            this.SMS_User.Location = new System.Drawing.Point(88, 21);
            this.SMS_User.Name = "SMS_User";
            this.SMS_User.Size = new System.Drawing.Size(104, 23);
            this.SMS_User.TabIndex = 2;
            // 
            // SMSUsers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 176);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.G2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SMSUsers";
            this.Text = "短信账号设置";
            this.Load += new System.EventHandler(this.SMSUsers_Load);
            this.G2.ResumeLayout(false);
            this.G2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox G2;
        private System.Windows.Forms.Label DelADDate;
        private System.Windows.Forms.TextBox SMS_Pass;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox SMS_User;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
    }
}
