/*
 * Checks the trial licence kept in the registry store. A first start writes the trial values, and
 * a later start warns of the expiry and offers registration. A declined expired trial or a clock
 * set back ends the program, and wrong or empty keys are refused. The Kripter class must return a
 * string from its cipher. Ui.Start forgets the trial before each start, so each test begins from a
 * first start and then edits the key that start wrote.
 */
using System;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class TrialTests
    {
        /// <summary>
        /// Builds month/day/year without padding, so the fifth of March gives "3/5/" followed by
        /// the year, the form the stored dates are compared in.
        /// </summary>
        static string Day(int fromToday)
        {
            DateTime day = DateTime.Now.AddDays(fromToday);
            return day.Month + "/" + day.Day + "/" + day.Year;
        }

        /// <summary>Runs the program as Main does; false when it had not ended by itself in 30 s.</summary>
        static bool RunEnds(MainFrm form)
        {
            // Stays true unless the guard fires, which happens only if the program had not ended
            // Application.Run by itself.
            bool ended = true;
            using (Timer guard = new Timer { Interval = 30000 })
            {
                // Disposing the form makes Application.Run return, so a program that never closes
                // still lets the test finish and report false.
                guard.Tick += (sender, e) => { ended = false; guard.Stop(); form.Dispose(); };
                guard.Start();
                Application.Run(form);
            }
            return ended;
        }

        [Fact]
        public void FirstStartCreatesTheTrialAndRuns()
        {
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Microsoft.Win32.RegistryKey key = Ui.TrialKey();
                Assert.Equal("1.0", key.GetValue("Version"));
                Assert.Equal(Day(0), key.GetValue("Install Date"));
                Assert.Equal(Day(15), key.GetValue("Exp Date"));
                Assert.Equal(Day(0), key.GetValue("Last Date"));
                Assert.Equal("EX1", key.GetValue("RegKey"));
                Assert.Equal("1", key.GetValue("Licenced"));
                Assert.True(form.Visible);
                Assert.Empty(dialogs.Messages);
            }
        }

        [Fact]
        public void LaterStartAsksToRegisterNamingTheExpiryAndRunsOn()
        {
            using (Dialogs dialogs = new Dialogs(registration => registration.Close(), "Yes"))
            using (MainFrm form = new MainFrm())
            {
                // The first start writes the trial, so showing form afterwards is a later start
                // that warns about the expiry.
                Ui.Start().Dispose();
                form.Show();
                Ui.WaitListing(form);
                // The expiry is 15 days after today, shown in DateTime's default text. The message
                // box answered "Yes" leads to the registration dialog as the second dialog opened.
                Assert.Contains(" expires in " + DateTime.Today.AddDays(15), dialogs.Messages[0]);
                Assert.IsType<reg_test.register>(dialogs.Opened[1]);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void ExpiredTrialDeclinedEndsTheProgram()
        {
            using (Dialogs dialogs = new Dialogs("No"))
            {
                Ui.Start().Dispose();
                // Sets the expiry to yesterday. The single "No" answer declines to register.
                Ui.TrialKey().SetValue("Exp Date", Day(-1));
                Assert.True(RunEnds(new MainFrm()));
                Assert.Contains("has expired", Assert.Single(dialogs.Messages));
            }
        }

        [Fact]
        public void ClockSetBackIsRefusedAndEndsTheProgram()
        {
            using (Dialogs dialogs = new Dialogs())
            {
                Ui.Start().Dispose();
                // A last-used date two days ahead reads as a clock set back.
                Ui.TrialKey().SetValue("Last Date", Day(2));
                Assert.True(RunEnds(new MainFrm()));
                Assert.StartsWith("Date has been Changed", Assert.Single(dialogs.Messages));
            }
        }

        [Fact]
        public void RegistrationRefusesWrongAndEmptyKeysResetsAndHelps()
        {
            // Set by the handler: true only if Reset left all three key fields empty.
            bool emptied = false;
            // Submits a key in three parts, which is refused, resets, submits the empty fields,
            // which are refused too, then asks for help, giving three messages in all.
            using (Dialogs dialogs = new Dialogs(registration =>
            {
                Ui.Control(registration, "txtKey").Text = "ABCD";
                Ui.Control(registration, "txtKey1").Text = "EFGH";
                Ui.Control(registration, "txtKey2").Text = "JKLMN";
                ((Button)Ui.Control(registration, "butOK")).PerformClick();
                ((Button)Ui.Control(registration, "btnReset")).PerformClick();
                emptied = Ui.Control(registration, "txtKey").Text + Ui.Control(registration, "txtKey1").Text + Ui.Control(registration, "txtKey2").Text == "";
                ((Button)Ui.Control(registration, "butOK")).PerformClick();
                ((Button)Ui.Control(registration, "butHelp")).PerformClick();
                registration.Close();
            }))
            using (MainFrm form = Ui.Start())
            {
                Ui.Click(form, "menuAbout");
                Assert.True(emptied);
                Assert.Equal(3, dialogs.Messages.Count);
                Assert.Equal("The entered key is not valid.", dialogs.Messages[0]);
                Assert.Equal("The entered key is not valid.", dialogs.Messages[1]);
                Assert.StartsWith("For any problems concerning this software please write to:", dialogs.Messages[2]);
                // Refused keys leave the Licenced value as the first start wrote it.
                Assert.Equal("1", Ui.TrialKey().GetValue("Licenced"));
            }
        }

        [Fact]
        public void KripterRoundTripsAStringOfItsAlphabet()
        {
            // Encrypting and then decrypting must give back the same three characters.
            DrateRia.Kripter kripter = new DrateRia.Kripter();
            string cipher = kripter.getCiptedString("QW7");
            Assert.Equal(13, cipher.Length);
            Assert.Equal("QW7", kripter.getDeCiptedString(cipher));
        }
    }
}
