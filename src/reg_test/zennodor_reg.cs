/*
 * Runs a trial-and-registration check for one program whose values are kept under a per-program
 * registry key below LocalMachine. On first run, progResgister creates the key with a version, an
 * install date, an expiry fifteen days later, a last-run date, the program code as RegKey and a
 * trial flag. isBundleLicenced then compares those dates with today, records each run's date so a
 * clock set back can be caught, and offers the register dialog. KeyValidation decodes an entered
 * key with Kripter and, on a match, marks the program as licensed. Message texts start in English
 * and are replaced from the language tables when an instance is built.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace reg_test
{
	public class zennodor_reg
	{
		public RegistryKey myReg; 
		private string progName;
		private string progCode;
		private System.Windows.Forms.TextBox tb;
		private DrateRia.Kripter m_kripter;

		/// <summary>
		/// These defaults show only until the constructor replaces them. A text missing from the
		/// table comes back as "!".
		/// </summary>
		private string mesB1="The trial period of ";
		private string mesB1_1=" has expired. Do you want to register now?";
		private string mesB2="Date has been Changed. Please set the Date right.";
		private string mesB5="The trial period of ";
		private string mesB5_1=" expires in ";
		private string mesB5_2=". Do you want to register now?";
		/// <summary>
		/// Static because KeyValidation is static. Each new instance overwrites them, so
		/// KeyValidation shows translated text only after an instance has been built.
		/// </summary>
		private static string mesB3="You have successfully registerred ";
		private static string mesB3_1=". Thank you for choosing our Products.";
		private static string mesB4="The enterred key is not valid.";

		#region Constructor, Destructor

		public zennodor_reg(string progName,string progCode)
		{
			tb=tb;
			this.progName=progName;
			this.progCode=progCode;
			m_kripter=new DrateRia.Kripter();
			ChangeLanguage();
		}

		#endregion

		#region Public functions

		//*********************************************************************
		// funkcija so koja se vlecat site podatoci od registarskata baza
		// ako postoi programata registrirana, go vrakja boolean.TRUE
		// ako ne postoi programata registrirana, site potrebni klucevi se kreiraat
		// kako neregistrirana se propustema programata
		//*********************************************************************

		public bool progResgister()
		{
			RegistryKey compReg=Registry.LocalMachine;
			// Returns true only when the key already exists and the check passes. A failed check
			// asks the application to exit and still returns false. A first run writes fresh trial
			// values and returns false.
			if ( compReg.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR")!=null)
			{
				if ( compReg.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName)==null)
				{
					AddRegisterValues(compReg);
				}
				if ( isBundleLicenced(compReg) )
					return true;
				else
				{
					System.Windows.Forms.Application.Exit();
				}
			}
			else
			{
				RegistryKey key;
				key=compReg.CreateSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR");
				string rnd=GetDeviceID();
				AddRegisterValues(compReg);
				return false;
			}
			

			return false;
		}

		private void AddRegisterValues(RegistryKey regKey)
		{
			// Dates are written as month/day/year without zero padding. isBundleLicenced splits
			// them at the slashes, so this layout must stay the same in both places.
			regKey.CreateSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName);
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true);
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Version","1.0");
			string sDayNow=CymeDex.Globals.DFI.Calendar.GetDayOfMonth(DateTime.Now).ToString();
			string sMonthNow=CymeDex.Globals.DFI.Calendar.GetMonth(DateTime.Now).ToString();
			string sYearNow=CymeDex.Globals.DFI.Calendar.GetYear(DateTime.Now).ToString();

			string sInstallDate=sMonthNow+"/"+sDayNow+"/"+sYearNow;
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Install Date",sInstallDate);
            // The expiry adds fifteen days to today, so month and year roll over where needed.
            string sDayExp=DateTime.Now.AddDays(15).Day.ToString();
			string sMonthExp=DateTime.Now.AddDays(15).Month.ToString();
			string sYearExp=DateTime.Now.AddDays(15).Year.ToString();
			string sExpDate=sMonthExp+"/"+sDayExp+"/"+sYearExp;
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Exp Date",sExpDate);
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Last Date",sInstallDate);
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("RegKey",progCode);
			// "1" marks a trial. KeyValidation sets "-1" once a key is accepted.
			regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Licenced","1");
		}
		private bool isBundleLicenced(RegistryKey regKey)
		{
			// Today at midnight, used for the last-date comparison. The expiry test below uses the
			// full current time instead.
			DateTime dtNow=new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,0,0,0,0);
			
			// A missing value defaults to 1, which counts as unlicensed.
			if ( regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName).GetValue("Licenced",1).ToString()=="-1")
				return true;
			else
			{
				//trial ending
				//exp date
				int iTemp=0;
				string sExpirationDate=regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName).GetValue("Exp Date",1).ToString();
				// Parsing trace for "12/5/" plus a four-digit year: the first slash is at 2, so
				// the month is "12". iTemp becomes 3 and the next slash is at 4, so the day is
				// "5". The year is the four characters after that slash. Any other layout throws
				// from Substring or Parse.
				string sExpMonth=sExpirationDate.Substring(iTemp,sExpirationDate.IndexOf("/",iTemp)-iTemp);
				iTemp=sExpirationDate.IndexOf("/",iTemp)+1;
				string sExpDay=sExpirationDate.Substring(iTemp,sExpirationDate.IndexOf("/",iTemp)-iTemp);
				iTemp=sExpirationDate.IndexOf("/",iTemp+1);
				string sExpYear=sExpirationDate.Substring(iTemp+1,4);
				DateTime dtExpirationTime=new DateTime(Int32.Parse(sExpYear),Int32.Parse(sExpMonth),Int32.Parse(sExpDay),0,0,0,0);
				// Midnight of the expiry day is earlier than any time on that day, so the trial
				// counts as expired from the start of that day.
				if ( dtExpirationTime<DateTime.Now)
				{
					regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Last Date",DateTime.Now.Month.ToString()+"/"+DateTime.Now.Day.ToString()+"/"+DateTime.Now.Year.ToString());
					if ( System.Windows.Forms.DialogResult.Yes==System.Windows.Forms.MessageBox.Show(mesB1+progName+mesB1_1,"Info",System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Information,System.Windows.Forms.MessageBoxDefaultButton.Button1))
					{
						register reg=new register(progName,progCode);
						reg.ShowDialog();
						reg.Dispose();
						// After the dialog the check runs again. An accepted key returns true,
						// while an unaccepted one leads back to the expiry prompt until the user
						// answers No.
						if ( isBundleLicenced(regKey))
							return true;
						else	return  false;
					}
					else return false;
				}
									//User has change Date
				else
				{
					iTemp=0;
					string sLastDate=regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName).GetValue("Last Date",1).ToString();
					string sLastMonth=sLastDate.Substring(iTemp,sLastDate.IndexOf("/",iTemp)-iTemp);
					iTemp=sLastDate.IndexOf("/",iTemp)+1;
					string sLastDay=sLastDate.Substring(iTemp,sLastDate.IndexOf("/",iTemp)-iTemp);
					iTemp=sLastDate.IndexOf("/",iTemp+1);
					string sLastYear=sLastDate.Substring(iTemp+1,4);
					DateTime dtLastTime=new DateTime(Int32.Parse(sLastYear),Int32.Parse(sLastMonth),Int32.Parse(sLastDay),0,0,0,0);

					// A stored last-run date later than today means the clock was moved back since
					// the previous run.
					if ( dtLastTime>dtNow)
					{//KORISNIKOT IMA PROMENETO DATUM & VREME

						System.Windows.Forms.MessageBox.Show(mesB2,"System Info #1",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,System.Windows.Forms.MessageBoxDefaultButton.Button1);
						return false;
					}
					else
					{//kopiram last date

						// Today is saved as the last run before the install-date check, so it is
						// written even when that check then fails.
						regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Last Date",DateTime.Now.Month.ToString()+"/"+DateTime.Now.Day.ToString()+"/"+DateTime.Now.Year.ToString());
						iTemp=0;
						string sInstallDate=regKey.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName).GetValue("Install Date",1).ToString();
						string sInstMonth=sInstallDate.Substring(iTemp,sInstallDate.IndexOf("/",iTemp)-iTemp);
						iTemp=sInstallDate.IndexOf("/",iTemp)+1;
						string sInstDay=sInstallDate.Substring(iTemp,sInstallDate.IndexOf("/",iTemp)-iTemp);
						iTemp=sInstallDate.IndexOf("/",iTemp+1);
						string sInstYear=sInstallDate.Substring(iTemp+1,4);
						DateTime dtInstTime=new DateTime(Int32.Parse(sInstYear),Int32.Parse(sInstMonth),Int32.Parse(sInstDay),0,0,0,0);
						
						// Compares the previously stored last date, read before the overwrite
						// above, with the install date. A last date before install also points to
						// a changed clock.
						if (  dtLastTime<dtInstTime)
						{//USEROT IMA NAMESTENO DATUM & VREME

							System.Windows.Forms.MessageBox.Show(mesB2,"System Info #2",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,System.Windows.Forms.MessageBoxDefaultButton.Button1);
                            return false;
						}
						else
						{
							if ( DialogResult.Yes==System.Windows.Forms.MessageBox.Show(mesB5+progName+mesB5_1+dtExpirationTime+mesB5_2,"Info",System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Information,System.Windows.Forms.MessageBoxDefaultButton.Button1))
							{
								register reg=new register(progName,progCode);
								reg.ShowDialog();
								reg.Dispose();
							}
							// Within the trial the program runs whatever the user answers or
							// enters in the register dialog.
							return true;
						}
					}
				}
			}							
		}		
		//*********************************************************************
		// funkcija so koja se verificira vneseniot klucuc za registracija
		// sprotivno vneseniot klucuc se dekriptira i se proveruva dali e vo sklad
		// so keyto zapisano vo bazata
		// vrakja boolean TRUE ako kljucot e vo sklad sinaku FALSE
		//*********************************************************************
		public static bool KeyValidation(string clientKey,string progName)
		{
			RegistryKey compReg=Registry.LocalMachine;
			DrateRia.Kripter kripter=new DrateRia.Kripter();
			// Decoding keeps only the characters at positions 3, 5 and 10 of the decoded text and
			// gives an empty string on failure. A match therefore needs the stored RegKey, the
			// program code, to be exactly those three characters.
			clientKey=kripter.getDeCiptedString(clientKey);
			if ( compReg.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName).GetValue("RegKey",1).ToString()==clientKey)
			{
				// "-1" is the value isBundleLicenced accepts as fully licensed, with no date
				// checks.
				compReg.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENNODOR\\"+progName,true).SetValue("Licenced","-1");
				System.Windows.Forms.MessageBox.Show(mesB3+progName+mesB3_1,"Info",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information,System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return true;
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(mesB4,"Info",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information,System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return false;
			}

		}
		public static string GetDeviceID()
		{
			// A new Random is made per call. The result is a ten-digit number from 1000000000 up
			// to but not including 2000000000.
			System.Random rnd=new Random();
			int firstNum=1000000000;
			int lastNum=2000000000;
			string regkey=rnd.Next(firstNum,lastNum).ToString();
			return regkey;
		}
		#endregion

		#region Private functions
		private void ChangeLanguage()
		{
			// Language files are looked for in a Languages folder beside the running assembly. The
			// replace collapses a doubled separator in case the directory already ended with one.
			string location=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)+"\\Languages\\";
			location=location.Replace("\\\\","\\");
			string fileLocation=location;
                  
			// Each text is looked up as this prefix plus the field name.
			string prefix="REG-1-";
			mesB1=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB1");
			mesB1_1=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB1_1");
			mesB2=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB2");
			mesB3=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB3");
			mesB3_1=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB3_1");
			mesB4=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB4");
			mesB5=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB5");
			mesB5_1=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB5_1");
			mesB5_2=CymeDex.Languages.GetFromStringTable(fileLocation,prefix+"mesB5_2");

		}

		#endregion
	}
}
