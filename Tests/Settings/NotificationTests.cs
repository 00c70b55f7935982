/*
 * Tests the reminder mail sender against a minimal in-process SMTP server on a loopback port.
 * ReceiveMail answers one connection and records every line the client sent. One test checks that
 * sending, which visits every client file, sets Constants.ClientIdName back to whichever file was
 * current. The other saves server settings through SMTPModel, seeds meters, an inspector and a
 * client file, then checks the senders, the recipients and which device each mail names.
 */
using Database;
using Database.Contexts;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using MVVM.Models;
using MVVM.SMTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Settings
{
    public class NotificationTests
    {
        public NotificationTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        /// <summary>
        /// Answers the few SMTP lines of one mail and returns what the client sent.
        /// </summary>
        private static async Task<List<string>> ReceiveMail(TcpListener listener)
        {
            // Each received line is kept in order, including the message body, so callers can
            // search for recipients and device names.
            var lines = new List<string>();
            using (var client = await listener.AcceptTcpClientAsync())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                // The server speaks first; an SMTP client waits for this 220 greeting before it
                // sends its first command.
                await writer.WriteLineAsync("220 localhost");
                // True between the DATA reply and the lone dot; body lines must not be answered
                // like commands.
                bool data = false;
                string line;
                // A null read means the client closed the stream, which also ends the loop.
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    lines.Add(line);
                    if (data)
                    {
                        // Inside the body nothing is answered until a line holding only a dot,
                        // which ends the message and gets the 250 that accepts it.
                        data = line != ".";
                        if (!data)
                            await writer.WriteLineAsync("250 OK");
                    }
                    else if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                    {
                        data = true;
                        await writer.WriteLineAsync("354 End with a dot");
                    }
                    else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        await writer.WriteLineAsync("221 Bye");
                        // Leaving after QUIT lets the using blocks close the connection, so the
                        // caller can accept the next one.
                        break;
                    }
                    else
                        await writer.WriteLineAsync("250 localhost");
                }
            }
            return lines;
        }

        /// <summary>
        /// Sending walks every client file; whichever of them is open, it is open again afterwards.
        /// </summary>
        [Fact]
        public async Task TheOpenClientIsPutBackAfterTheWalkOverTheClientFiles()
        {
            // Two client files, each holding one client tree, give the send loop more than one
            // file to walk.
            string[] clients = { "client_1" + Constants.ClientFileExtension, "client_2" + Constants.ClientFileExtension };
            foreach (string client in clients)
            {
                Constants.ClientIdName = client;
                using (var context = new ClientDataContext())
                    context.ClientControllerManager.TreeControllers.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, Name = client });
            }
            foreach (string client in clients)
            {
                Constants.ClientIdName = client;
                // Whichever file is current before sending, it must be current again after
                // sendMail has opened the others.
                Assert.True(await new SendNotification().sendMail());
                Assert.Equal(client, Constants.ClientIdName);
            }
        }

        [Fact]
        public async Task RemindersGoThroughTheSavedServerToTheInspectorAndTheClient()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint and
            // saved as the server port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var smtp = new SMTPModel();
            // The first four server rows take host, port, sender and password; the MAIL FROM check
            // below confirms the sender row.
            smtp.ServerSetting[0].Value = "127.0.0.1";
            smtp.ServerSetting[1].Value = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            smtp.ServerSetting[2].Value = "office@example.test";
            smtp.ServerSetting[3].Value = "secret";
            smtp.SendToUser = true;
            smtp.SendToClient = true;
            // With a window of seven days, meter M-1 (due in 7 days) falls inside and M-2 (due in
            // 8) falls outside, so only the drill's test, which used M-1, should be reminded.
            smtp.DaysBeforeReminder = "7";
            smtp.Ok();
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            int dueMeter = settings.MeterControllers.AddMeter(new Meter { SerialNo = "M-1", TestDate = DateTime.Now.AddDays(7) });
            int otherMeter = settings.MeterControllers.AddMeter(new Meter { SerialNo = "M-2", TestDate = DateTime.Now.AddDays(8) });
            int inspector = settings.PersonControllers.AddPerson(new Person { Name = "Ina", Email = "ina@example.test", Type = (int)PERSON_TYPES.INSPECTOR });
            Constants.ClientIdName = "client_1" + Constants.ClientFileExtension;
            using (var context = new ClientDataContext())
            {
                var client = context.ClientControllerManager;
                int clientId = client.TreeControllers.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, Name = "Client" });
                client.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = clientId, Key = TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString(), Value = "client@example.test" });
                int drill = client.TreeControllers.AddTree(new Tree { ParentId = clientId, Type = (int)TREE_TYPES.DEVICE, Name = "Drill" });
                int saw = client.TreeControllers.AddTree(new Tree { ParentId = clientId, Type = (int)TREE_TYPES.DEVICE, Name = "Saw" });
                client.TestControllers.AddTest(new Test { TreeId = drill, MeterId = dueMeter, InspectorId = inspector, TestDate = DateTime.Now });
                client.TestControllers.AddTest(new Test { TreeId = saw, MeterId = otherMeter, InspectorId = inspector, TestDate = DateTime.Now });
            }

            // Two connections are accepted one after the other, so one mail session per recipient
            // is expected; their lines are joined in arrival order.
            var received = Task.Run(async () => (await ReceiveMail(listener)).Concat(await ReceiveMail(listener)).ToList());
            Assert.True(await new SendNotification().sendMail());
            // If the mails never arrive, the ten-second delay wins and Assert.Same fails instead
            // of the test hanging.
            Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
            listener.Stop();

            var mails = received.Result;
            Assert.Contains(mails, x => x.StartsWith("MAIL FROM:<office@example.test>", StringComparison.OrdinalIgnoreCase));
            // Substring(8) drops the eight characters of "RCPT TO:" and the trim removes the angle
            // brackets; the inspector must come before the client.
            Assert.Equal(new[] { "ina@example.test", "client@example.test" }, mails.Where(x => x.StartsWith("RCPT TO:", StringComparison.OrdinalIgnoreCase)).Select(x => x.Substring(8).Trim('<', '>', ' ')));
            Assert.Contains(mails, x => x.Contains("Drill"));
            Assert.DoesNotContain(mails, x => x.Contains("Saw"));
        }
    }
}
