using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace fenvobex
{
    public class SMSSend : System.Windows.Forms.Form
    {
        /// <summary>
        /// 调用接口类
        /// </summary>
        private BRILEBEX BRILEBEX = new BRILEBEX();
        public SMSSend()
        {
            InitializeComponent();
        }

        private void SMSSend_Load(object sender, EventArgs e)
        {
            try
            {
                YJTS.Text = "";
                content.Text = this.BRILEBEX.GetXml("SMS/SMSContent");
                string temp = "";
                string configFilePath = System.Windows.Forms.Application.StartupPath.Trim()
                          + "\\Config\\SMSTemp.xml";
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.Load(configFilePath);
                XmlNode xn = XmlDoc.SelectSingleNode("BRILEBEX");
                foreach (XmlNode XN in xn.ChildNodes)
                {
                    temp += XN.InnerText.Trim() + "\r\n";
                }
                mailList.Text = temp;
                emailcountText.Text = "共计：" + xn.ChildNodes.Count.ToString() + " 行";

            }
            catch
            {
            }
        }

        /// <summary>
        /// 确定发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                //基础验证
                string Err = "";
                bool flag = true;
                if (mailList.Text.Trim().Length <= 0)
                {
                    flag = false;
                    Err += "您还没有填写目标手机号码（每行一个手机号）。\n";
                }
                if (content.Text.Trim().Length <= 0)
                {
                    flag = false;
                    Err += "您还没有填写发送内容。\n";
                }

                if (flag)
                {
                    string PostName = this.BRILEBEX.GetXml("SMS/SMS_User");
                    string PostPass = this.BRILEBEX.GetXml("SMS/SMS_Pass");
                    if (PostName.Length > 0 && PostPass.Length > 0)
                    {
                        string[] list = mailList.Text.Trim().Split('\n');//获取行数
                        long sumsms = content.Text.Trim().Length % 65 == 0 ? content.Text.Trim().Length / 65 : content.Text.Trim().Length / 65 + 1;//每条按65字拆分的条数

                        string UserSMS = this.BRILEBEX.PostRequestData("http://ws.sms-gateway.example/EmailSend_Service.aspx", "Cate=3&User=" + WebUtility.UrlEncode(PostName.Trim()) + "&Pass=" + WebUtility.UrlEncode(PostPass.Trim()));//获取用户剩余数量
                        //判断余额是否充足
                        if (sums(UserSMS) >= list.Length * sumsms)
                        {
                            string bool_ = this.BRILEBEX.PostRequestData("http://ws.sms-gateway.example/EmailSend_Service.aspx", "Cate=4&Content=" + WebUtility.UrlEncode(content.Text.Trim()) + "&Mobile=" + WebUtility.UrlEncode(Get_List(mailList.Text.Trim())) + "&User=" + WebUtility.UrlEncode(PostName.Trim()) + "&Pass=" + WebUtility.UrlEncode(PostPass.Trim()));//发送短信
                            if (bool_ == "1")
                            {
                                JiSuan();
                                System.Windows.Forms.MessageBox.Show("恭喜您，您的短信已批量发送完毕。", "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("部分内容发送失败，详情请咨询 www.sms-gateway.example 。", "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("您设置的短信账号有误或账号余额不足，发送失败。", "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("您还没有设置短信账号，发送失败。", "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Err, "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show("发送失败，原因如下：\n" + err.ToString(), "系统提醒", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private long sums(string s)
        {
            try
            {
                return Convert.ToInt64(s);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string Get_List(string str)
        {
            //判断数据有效性
            if (str.Length > 0)
            {
                str = str.Replace("'", "");
                str = str.Replace(" ", "");
                str = str.Replace(",", "");
                str = Regex.Replace(str, @"[\r\n]{1,}", ",");
                if (str.Substring(str.Length - 1, 1) == ",")
                {
                    str = str.Substring(0, str.Length - 1);
                }
            }
            return str;
        }

        /// <summary>
        /// 获取配置文件中的节点内容
        /// </summary>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        private string GetXML(string NodeName)
        {
            try
            {
                XmlDocument XmlDoc = new XmlDocument();
                string configFilePath = Application.StartupPath.Trim()
                          + "\\Config\\ralreTixSend.config";
                XmlDoc.Load(configFilePath);
                XmlNode xn = XmlDoc.SelectSingleNode("configuration/" + NodeName);
                return xn.InnerText;
            }
            catch
            {
                return "";
            }

        }

        private void mailList_Leave(object sender, EventArgs e)
        {
            JiSuan();
        }

        private void JiSuan()
        {
            try
            {
                string EmailStr = mailList.Text.Trim();
                string[] list = EmailStr.Split('\n');
                emailcountText.Text = "共计：" + list.Length.ToString() + " 行";//获取行数
                long temp_sms = content.Text.Trim().Length % 65 == 0 ? content.Text.Trim().Length / 65 : content.Text.Trim().Length / 65 + 1;//每条按65字拆分的条数
                //发行行数*条数
                YJTS.Text = "预计使用" + (list.Length * temp_sms).ToString() + "条";
            }
            catch
            {
            }

        }

        private void content_Leave(object sender, EventArgs e)
        {
            JiSuan();
        }

        private void content_TextChanged(object sender, EventArgs e)
        {
            JiSuan();
        }

        private void mailList_TextChanged(object sender, EventArgs e)
        {
            JiSuan();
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

        private void InitializeComponent()
        {
            this.G1 = new System.Windows.Forms.GroupBox();
            this.emailcountText = new System.Windows.Forms.Label();
            this.mailList = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.G3 = new System.Windows.Forms.GroupBox();
            this.JS = new System.Windows.Forms.Label();
            this.content = new System.Windows.Forms.TextBox();
            this.YJTS = new System.Windows.Forms.Label();
            this.G1.SuspendLayout();
            this.G3.SuspendLayout();
            this.SuspendLayout();
            // 
            // G1
            // 
            this.G1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.G1.Controls.Add(this.emailcountText);
            this.G1.Controls.Add(this.mailList);
            this.G1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.G1.Location = new System.Drawing.Point(12, 12);
            this.G1.Name = "G1";
            this.G1.Size = new System.Drawing.Size(222, 306);
            this.G1.TabIndex = 39;
            this.G1.TabStop = false;
            this.G1.Text = "目标手机号码（每行一个）";
            // 
            // emailcountText
            // 
            this.emailcountText.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.emailcountText.AutoSize = true;
            this.emailcountText.Location = new System.Drawing.Point(9, 288);
            this.emailcountText.Name = "emailcountText";
            this.emailcountText.Size = new System.Drawing.Size(67, 17);
            this.emailcountText.TabIndex = 24;
            this.emailcountText.Text = "共计：0 个";
            // 
            // mailList
            // 
            this.mailList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mailList.Location = new System.Drawing.Point(11, 20);
            this.mailList.MaxLength = 327670000;
            this.mailList.Multiline = true;
            this.mailList.Name = "mailList";
            this.mailList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.mailList.Size = new System.Drawing.Size(199, 265);
            this.mailList.TabIndex = 1;
            this.mailList.WordWrap = false;
            this.mailList.TextChanged += new System.EventHandler(this.mailList_TextChanged);
            this.mailList.Leave += new System.EventHandler(this.mailList_Leave);
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.Location = new System.Drawing.Point(449, 295);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 25);
            this.button1.TabIndex = 40;
            this.button1.Text = "确定发送";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // G3
            // 
            this.G3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.G3.Controls.Add(this.JS);
            this.G3.Controls.Add(this.content);
            this.G3.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.G3.Location = new System.Drawing.Point(240, 12);
            this.G3.Name = "G3";
            this.G3.Size = new System.Drawing.Size(284, 256);
            this.G3.TabIndex = 43;
            this.G3.TabStop = false;
            this.G3.Text = "短信内容";
            // 
            // JS
            // 
            this.JS.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.JS.AutoSize = true;
            this.JS.Location = new System.Drawing.Point(7, 238);
            this.JS.Name = "JS";
            this.JS.Size = new System.Drawing.Size(162, 17);
            this.JS.TabIndex = 25;
            this.JS.Text = "每65字拆分计费(包括签名)。";
            // 
            // content
            // 
            this.content.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.content.Location = new System.Drawing.Point(6, 20);
            this.content.MaxLength = 300;
            this.content.Multiline = true;
            this.content.Name = "content";
            this.content.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.content.Size = new System.Drawing.Size(272, 213);
            this.content.TabIndex = 7;
            this.content.TextChanged += new System.EventHandler(this.content_TextChanged);
            this.content.Leave += new System.EventHandler(this.content_Leave);
            // 
            // YJTS
            // 
            this.YJTS.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.YJTS.AutoSize = true;
            this.YJTS.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.YJTS.ForeColor = System.Drawing.Color.RoyalBlue;
            this.YJTS.Location = new System.Drawing.Point(242, 300);
            this.YJTS.Name = "YJTS";
            this.YJTS.Size = new System.Drawing.Size(195, 17);
            this.YJTS.TabIndex = 44;
            this.YJTS.Text = "预计大约使用30000条(仅供参考)。";
            // 
            // SMSSend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 332);
            this.Controls.Add(this.YJTS);
            this.Controls.Add(this.G3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.G1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SMSSend";
            this.Text = "手机短信发送";
            this.Load += new System.EventHandler(this.SMSSend_Load);
            this.G1.ResumeLayout(false);
            this.G1.PerformLayout();
            this.G3.ResumeLayout(false);
            this.G3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox G1;
        private System.Windows.Forms.Label emailcountText;
        private System.Windows.Forms.TextBox mailList;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox G3;
        private System.Windows.Forms.TextBox content;
        private System.Windows.Forms.Label JS;
        private System.Windows.Forms.Label YJTS;
    }
}
