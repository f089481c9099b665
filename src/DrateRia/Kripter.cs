using System;

namespace DrateRia
{
	public class Kripter
	{
		private int[] mixTable;
		private int shift=13;
	
		public Kripter()
		{
			mixTable=mixASCII();
		}
		//*********************************************************************
		//
		// funkcija so koja se krira string od random broevi + string ++ 
		// vnesen od korisnikot i se sifrira vo eden nov string
		// returns	string kriptiran
		//*********************************************************************
		public string getCiptedString(string strZaKriptirane)
		{
			try
			{
				// The random part is 10 digits, so after the three inserts the result is 13
				// characters. Input shorter than three characters makes Substring throw and yields
				// an empty string.
				string str1=GetRandom();
				str1=str1.Insert(3,strZaKriptirane.Substring(0,1));
				str1=str1.Insert(5,strZaKriptirane.Substring(1,1));
				str1=str1.Insert(10,strZaKriptirane.Substring(2,1));
				string ss=str1;
				//sifrirav
				char[] charArray=ss.ToCharArray();
				string newStr=string.Empty;
				for (int i=0;i<charArray.Length;i++)
				{
					int id=getCharId(charArray[i]);
					
					// Each character moves forward by 13 plus its position. One wrap is enough
					// because 33+13+12 stays below 68.
					if ( id+shift+i<mixTable.Length)
						id=id+shift+i;
					else
					{
						int temp=id+shift+i-mixTable.Length;
						id=temp;
					}

					newStr=newStr+(char)mixTable[id];
              
				}

				return newStr;
			}
			catch
			{
				return string.Empty;
			}
		}
		//*********************************************************************
		//
		// funkcija so koja se vnesuva kriptiran string
		// dekriptira ist i go vrakja vo slobodna verzija
		// returns	string dekriptiran od vneseniot string za kriptiranje
		//*********************************************************************
		public string getDeCiptedString(string strZaDeKriptirane)
		{
			try
			{
				string newStr=string.Empty;
				char[] charArray=strZaDeKriptirane.ToCharArray();
				for (int i=0;i<charArray.Length;i++)
				{
					// A character that is not in the table returns the input unchanged.
					int id=getCharIdInt(charArray[i]);
					if ( id==-1)
						return strZaDeKriptirane;
					// Reverses the shift. One wrap covers the 13 characters the encoder produces;
					// longer input can fall out of range and yields an empty string.
					if ( id-shift-i>=0)
						id=mixTable[id-shift-i];
					else
					{
						int temp=mixTable.Length+(id-shift-i);
						id=mixTable[temp];
					}
					newStr=newStr+(char)id;
				}

				// Positions 3, 5 and 10 are where getCiptedString inserted the three characters.
				string ss=newStr.Substring(3,1);
				ss+=newStr.Substring(5,1);
				ss+=newStr.Substring(10,1);
				return ss;
			}
			catch
			{
				return string.Empty;
			}
		}
		//*********************************************************************
		//
		// funkcija so koja se proveruva dali se klapaat 
		// vneseniot string za kriptiranje i deciptiranje
		// returns	bool true ako stringovite se ista
		//*********************************************************************
		public bool isCorrect(string str1, string str2)
		{
			if ( str1==str2)
				return true;
			else 
				return false;
		}
		#region private functions
		//*********************************************************************
		//
		// funkcija so koja se kreira 34 elementna tabela od ASCII tabela
		// returns	int[] izmesana tabela
		//*********************************************************************
		private int[] mixASCII()
		{
			// 25 codes count down from 90 with 79 left out, and 9 codes run from 49 to 57. The
			// first ten slots take the first list, slots 10 to 27 alternate between the lists, and
			// the last six codes fill slots 28 to 33.
			int[] listaSCII=new int[34];
			int[] TableChar=new int[25];
			int[] TableNum=new int[9];
			int iChar=90;
			for (int i=0;i<TableChar.Length;i++)
			{
            
				if (iChar==79)
				{
					iChar=78;
					TableChar[i]=iChar;
					iChar--;
				}
				else
				{
					TableChar[i]=iChar;
					iChar--;
				}
			}
			iChar=49;
			for (int i=0;i<TableNum.Length;i++)
			{
				TableNum[i]=iChar;
				iChar++;
			}
			//izbrka po 2
			int iNum=0;
			int iChar1=0;
			for (int i=0;i<listaSCII.Length;i++)
			{
				if ( iChar1<10)
				{
					listaSCII[i]=TableChar[iChar1];
					iChar1++;
				}
				else
				{
					if ( iNum<TableNum.Length) 
					{
						listaSCII[i]=TableNum[iNum];
						i++;
						iNum++;
					}
					if ( iChar1<TableChar.Length)
					{
						listaSCII[i]=TableChar[iChar1];
						iChar1++;
					}

				}
			}

			return listaSCII;
		}
		private int getCharId(int ch)
		{
			for (int i=0;i<mixTable.Length;i++)
			{
				if ( mixTable[i]==ch)
					return i;
			}
			// An absent character counts as position 0.
			return 0;
		}
		private int getCharIdInt(char ch)
		{
			for (int i=0;i<mixTable.Length;i++)
			{
				if ( (ushort)mixTable[i]==ch)
					return i;
			}
			return -1;
		}
		private string GetRandom()
		{
			System.Random rnd=new Random();
			int firstNum=1000000000;
			int lastNum=2000000000;
			// The upper bound of Random.Next is exclusive, so the value always has 10 digits.
			string regkey=rnd.Next(firstNum,lastNum).ToString();
			return regkey;
		}

		#endregion
	}
}
