/*
 * Runs both screens against a local Python script that answers the gateway's requests, keeps
 * per-account balances and prints each delivered message. Each test gets a new instance of this
 * class, so it starts its own script process and writes fresh config files. Calls to the gateway
 * address are routed to the script through the process-wide default proxy. Helpers open forms,
 * read and type into controls by name, and click buttons while capturing the message box text.
 * Tests run one at a time because they share the config files and the proxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fenvobex.Tests
{
    /// <summary>
    /// Opens the two screens as Program does, against the gateway stand-in of stubs/ on a loopback port.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        const string Gateway = "http://ws.sms-gateway.example/EmailSend_Service.aspx";
        static readonly string ConfigDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
        readonly Process stub;
        /// <summary>
        /// Output lines from the script, one per delivered message, each a number and the text
        /// separated by a tab.
        /// </summary>
        readonly List<string> sent = new List<string>();

        public ScreenTests()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // script can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Each account argument is user:password:balance, so the three accounts start with
            // 100, 3 and 7.
            ProcessStartInfo start = new ProcessStartInfo("python3",
                "../../../../stubs/sms_gateway.py " + port + " 13800000000:secret:100 13800000001:secret:3 13800000002:pass+word=1:7")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            start.EnvironmentVariables["PYTHONIOENCODING"] = "utf-8";
            stub = Process.Start(start);
            // The handler runs on a thread-pool thread, so writes to sent are locked, as are the
            // reads in the tests.
            stub.OutputDataReceived += (s, e) => { if (e.Data != null) lock (sent) sent.Add(e.Data); };
            stub.BeginOutputReadLine();
            // WebClient uses the default proxy, so requests for the gateway host reach the script
            // on the loopback port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            // Polls until the script answers with the first account's balance, giving up after 50
            // tries of 100 ms, about five seconds.
            for (int tries = 0; Balance("13800000000") != "100"; tries++)
            {
                Assert.True(tries < 50, "the gateway stand-in did not start");
                Thread.Sleep(100);
            }
            // Each test starts from an empty account, empty text and no saved numbers unless it
            // writes its own.
            Config("", "", "");
        }

        public void Dispose()
        {
            stub.Kill();
            stub.Dispose();
        }

        /// <summary>
        /// Returns null when the request fails, so the startup loop keeps waiting while the script
        /// is not yet listening.
        /// </summary>
        static string Balance(string user)
        {
            try
            {
                return new BRILEBEX().PostRequestData(Gateway, "Cate=3&User=" + user + "&Pass=secret");
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Values are inserted into the XML as given; SMSTemp.xml receives one Mobile element per
        /// number.
        /// </summary>
        static void Config(string user, string pass, string content, params string[] mobiles)
        {
            File.WriteAllText(Path.Combine(ConfigDir, "ralreTixSend.config"), "<configuration><SMS><SMSContent>" + content
                + "</SMSContent><SMS_User>" + user + "</SMS_User><SMS_Pass>" + pass + "</SMS_Pass></SMS></configuration>");
            File.WriteAllText(Path.Combine(ConfigDir, "SMSTemp.xml"),
                "<BRILEBEX>" + string.Concat(mobiles.Select(m => "<Mobile>" + m + "</Mobile>")) + "</BRILEBEX>");
        }

        static T Open<T>() where T : Form, new()
        {
            // Show raises the Load event, so the fields are filled from the config before this
            // returns.
            T form = new T();
            form.Show();
            return form;
        }

        static string Text(Form form, string name)
        {
            // The search includes nested controls, which is needed for fields inside the group
            // box; an unknown name throws.
            return form.Controls.Find(name, true)[0].Text;
        }

        static void Type(Form form, string name, string text)
        {
            form.Controls.Find(name, true)[0].Text = text;
        }

        /// <summary>Clicks the button and returns the text of the MessageBox it shows, closing it.</summary>
        static string Click(Form form, string name)
        {
            string shown = null;
            // This WinForms timer ticks on the UI thread while the modal message box pumps
            // messages, which lets it close the box and let PerformClick return. It returns null
            // when no box is found.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        // The box text is read through a non-public property by reflection.
                        shown = (string)open.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open, null);
                        open.Close();
                    }
                };
                timer.Start();
                ((Button)form.Controls.Find(name, true)[0]).PerformClick();
            }
            return shown;
        }

        [Fact]
        public void AccountScreenShowsTheSavedAccountAndItsBalance()
        {
            Config("13800000002", "pass+word=1", "");
            // Opening the screen loads the saved account and then fetches its balance, which is 7.
            using (SMSUsers users = Open<SMSUsers>())
            {
                Assert.Equal("13800000002", Text(users, "SMS_User"));
                Assert.Equal("pass+word=1", Text(users, "SMS_Pass"));
                Assert.Equal("剩余数量：【7】", Text(users, "DelADDate"));
            }
        }

        [Fact]
        public void AccountScreenSavesTheAccountForTheNextOpen()
        {
            using (SMSUsers users = Open<SMSUsers>())
            {
                // The constructor's empty config means no account and therefore no balance
                // request.
                Assert.Equal("", Text(users, "DelADDate"));
                Type(users, "SMS_User", "13800000000");
                Type(users, "SMS_Pass", "secret");
                Assert.Equal("恭喜您，六台阶短信账号信息保存成功。", Click(users, "button2"));
                // Saving also refreshes the balance for the newly typed account.
                Assert.Equal("剩余数量：【100】", Text(users, "DelADDate"));
            }
            Assert.Contains("<SMS_User>13800000000</SMS_User>", File.ReadAllText(Path.Combine(ConfigDir, "ralreTixSend.config")));
            using (SMSUsers users = Open<SMSUsers>())
            {
                Assert.Equal("13800000000", Text(users, "SMS_User"));
                Assert.Equal("secret", Text(users, "SMS_Pass"));
            }
        }

        [Fact]
        public void AccountScreenReportsAFailedSave()
        {
            File.Delete(Path.Combine(ConfigDir, "ralreTixSend.config"));
            // With the file gone the screen still opens, because GetXml returns empty text, but
            // SaveXml throws, so the failure box appears.
            using (SMSUsers users = Open<SMSUsers>())
            {
                Assert.StartsWith("保存失败，原因如下：", Click(users, "button2"));
            }
        }

        [Fact]
        public void SendScreenOpensWithTheSavedTextAndNumbers()
        {
            Config("", "", "会议通知", "13900000001", "13900000002");
            using (SMSSend send = Open<SMSSend>())
            {
                Assert.Equal("会议通知", Text(send, "content"));
                Assert.Equal(new[] { "13900000001", "13900000002" }, Text(send, "mailList").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
                // The line count follows the two saved numbers.
                Assert.Equal("共计：2 行", Text(send, "emailcountText"));
            }
        }

        [Fact]
        public void SendScreenEstimatesLinesTimesParts()
        {
            using (SMSSend send = Open<SMSSend>())
            {
                Type(send, "mailList", "13900000001\r\n13900000002");
                Type(send, "content", new string('字', 65));
                Assert.Equal("共计：2 行", Text(send, "emailcountText"));
                // Per the assertions, 65 characters count as one part per number and 70 as two, so
                // two numbers give 2 and then 4.
                Assert.Equal("预计使用2条", Text(send, "YJTS"));
                Type(send, "content", new string('字', 70));
                Assert.Equal("预计使用4条", Text(send, "YJTS"));
            }
        }

        [Fact]
        public void SendDeliversTheTextToEveryNumber()
        {
            Config("13800000000", "secret", "");
            using (SMSSend send = Open<SMSSend>())
            {
                Type(send, "mailList", "13900000001\r\n13900000002");
                // The text holds +, & and =, which must arrive unchanged at the script.
                Type(send, "content", "明天 9+1 点开会，A&B=C 组");
                Assert.Equal("恭喜您，您的短信已批量发送完毕。", Click(send, "button1"));
            }
            // Two numbers sent with a one-part text take 2 from the balance of 100.
            Assert.Equal("98", Balance("13800000000"));
            // Output lines arrive asynchronously, so this waits up to about five seconds for both.
            for (int tries = 0; tries < 50 && sent.Count < 2; tries++) Thread.Sleep(100);
            lock (sent) Assert.Equal(new[] { "13900000001\t明天 9+1 点开会，A&B=C 组", "13900000002\t明天 9+1 点开会，A&B=C 组" }, sent);
        }

        /// <summary>
        /// Three refusals: no numbers, no account, and an account with balance 3 facing two numbers
        /// times two parts, which is 4.
        /// </summary>
        [Theory]
        [InlineData("13800000000", "", "您还没有填写目标手机号码（每行一个手机号）。\n")]
        [InlineData("", "13900000001", "您还没有设置短信账号，发送失败。")]
        [InlineData("13800000001", "13900000001\r\n13900000002", "您设置的短信账号有误或账号余额不足，发送失败。")]
        public void SendIsRefusedAndNothingIsTaken(string user, string numbers, string message)
        {
            Config(user, user.Length > 0 ? "secret" : "", "");
            using (SMSSend send = Open<SMSSend>())
            {
                Type(send, "mailList", numbers);
                Type(send, "content", new string('字', 70));
                Assert.Equal(message, Click(send, "button1"));
            }
            // Neither account's balance changed, so no refused send reached the gateway.
            Assert.Equal("100", Balance("13800000000"));
            Assert.Equal("3", Balance("13800000001"));
        }
    }
}
