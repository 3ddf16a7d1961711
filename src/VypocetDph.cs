/*
 * Sums amounts for one VAT rate in VypocetDph and derives net, VAT and gross totals on first read
 * after a change, caching them until the next addition. VypoctyDph keeps one VypocetDph per rate,
 * creating it on first use and tagging each with a letter from DejVolnePismeno.
 */
using System;
namespace Belriren
{
	/// <summary>
	/// Vypocet DPH podle sazby
	/// </summary>
	public class VypocetDph
	{
		private decimal fSazbaDphProcent;
		private string fPismeno;
		/// <summary>
		/// Assigning these fields directly does not clear the cached outputs; go through
		/// PridejBezDph or PridejSDph.
		/// </summary>
		public decimal	VstupBezDph;
		public decimal	VstupSDph;
		private bool	VystupJeAktualni;
		private decimal fVystupBezDph;
		private decimal	fVystupDph;
		private decimal fVystupSDph;

		public decimal SazbaDphProcent
		{
			get{return fSazbaDphProcent;}
		}

		public string Pismeno
		{
			get{return fPismeno;}
			set{fPismeno = value;}
		}

		/// <summary>
		/// Example at rate 21 with 121 gross and 100 net added: VAT in gross is 121*21/121 = 21.00,
		/// leaving 100 net; VAT from net is 100*21/100 = 21, so VAT 42.00, net 200, gross 242. VAT
		/// rounds half away from zero, while the net total uses decimal.Round's default, half to
		/// even.
		/// </summary>
		private void SpocitejVystup()
		{
			decimal I;
			decimal Z;

			// Desetinne místo se zaokrouhlí ve správném směru
			// Vypočítáme DPH z částky s DHP
			I = VstupSDph * this.fSazbaDphProcent / (100.0M + this.fSazbaDphProcent);
			I = decimal.Round(I,2,MidpointRounding.AwayFromZero);
			Z = this.VstupSDph-I;
			
			// Vypočítáme DPH z částky bez DPH
			this.fVystupDph = I + this.VstupBezDph* this.fSazbaDphProcent/100; 
			this.fVystupDph = decimal.Round(this.fVystupDph,2,MidpointRounding.AwayFromZero);  

			// Přičteme rozdíl v kapce, kterou jsem seškrabal pod závorkou. 
			this.fVystupBezDph = Z + this.VstupBezDph;
			this.fVystupBezDph = decimal.Round(this.fVystupBezDph,2);

			this.fVystupSDph = this.fVystupBezDph + this.fVystupDph;
			this.VystupJeAktualni = true;
		}

		public decimal VystupBezDph
		{
			get
			{
				if(!VystupJeAktualni)
				{
					SpocitejVystup();
				}
				return this.fVystupBezDph;
			}
		}

		public decimal VystupDph
		{
			get
			{
				if(!VystupJeAktualni)
				{
					SpocitejVystup();
				}
				return fVystupDph;
			}
		}

		public decimal VystupSDph
		{
			get
			{
				if(!VystupJeAktualni)
				{
					SpocitejVystup();
				}
				return this.fVystupSDph;
			}
		}

		public VypocetDph(decimal aSazbaDphProcent)
		{
			this.fSazbaDphProcent = aSazbaDphProcent;
			VystupJeAktualni = false;
		}

		public void PridejBezDph(decimal aCastkaBezDph)
		{
			this.VstupBezDph += aCastkaBezDph;
			this.VystupJeAktualni = false;
		}

		public void PridejSDph(decimal aCastkaSDph)
		{
			this.VstupSDph += aCastkaSDph;
			this.VystupJeAktualni = false;
		}
	}
	
	/// <summary>
	/// Vypocty DPH podle ruznych sazeb
	/// </summary>
	public class VypoctyDph : System.Collections.CollectionBase
	{
		public VypoctyDph()
		{
		}

		public void Add(VypocetDph aVypocetDph)
		{
			// Any letter set earlier is overwritten.
			aVypocetDph.Pismeno = DejVolnePismeno();
			List.Add(aVypocetDph);
		}

		public void Remove(int aPoradi)
		{
			// Out-of-range positions are ignored, while Item throws for them.
			if (aPoradi > -1 & aPoradi < List.Count)
			{
				List.RemoveAt(aPoradi);
			}
		}

		public VypocetDph Item(int aPoradi)
		{
			return ((VypocetDph)List[aPoradi]);
		}

		public string DejVolnePismeno()
		{
			// Takes the highest letter present by string comparison and returns the next
			// character. Example: A and B present give "C"; an empty list gives "A". Letters below
			// the highest are not reused after removal.
			string	RetVal = "0";

			foreach (VypocetDph Vypocet in this)
			{
				if (Vypocet.Pismeno.CompareTo(RetVal) > 0)
				{
					RetVal = Vypocet.Pismeno;
				}
			}

			if (RetVal == "0")
			{
				return "A";
			}

			char	Prec = RetVal[0];
			Prec ++;
			RetVal = Convert.ToString(Prec);

			return RetVal;
		}

		public VypocetDph NajdiPodleSazby(decimal aSazbaDph)
		{
			foreach (VypocetDph Vypocet in this)
			{
				// Decimal equality ignores scale, so 21 and 21.0 match the same entry.
				if (Vypocet.SazbaDphProcent == aSazbaDph)
				{
					return Vypocet;
				}
			}
			return null;
		}

		public VypocetDph PridejCastkuBezDph(decimal aSazbaDph,decimal aCastka)
		{
			// Finds the entry for the rate or creates and adds one, then adds the amount;
			// PridejCastkuSDph works the same way for gross amounts.
			VypocetDph	Vysledek = NajdiPodleSazby (aSazbaDph);

			if (Vysledek == null)
			{
				Vysledek = new VypocetDph (aSazbaDph);
				Add(Vysledek);
			}

			Vysledek.PridejBezDph (aCastka);

			return Vysledek;
		}

		public VypocetDph PridejCastkuSDph(decimal aSazbaDph,decimal aCastka)
		{
			VypocetDph	Vysledek = NajdiPodleSazby (aSazbaDph);

			if (Vysledek == null)
			{
				Vysledek = new VypocetDph (aSazbaDph);
				Add(Vysledek);
			}

			Vysledek.PridejSDph (aCastka);

			return Vysledek;
		}

	}
}
