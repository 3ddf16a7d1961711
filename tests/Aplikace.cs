using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Belriren;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plantis.Tests
{
	/// <summary>
	/// The program started as MainForm.Main starts it, on its own UI thread, with a new empty
	/// database and its own folders. The test drives it from its thread: it clicks through the UI
	/// thread and answers the dialogs and message boxes that the program opens.
	/// </summary>
	public sealed class Aplikace : IDisposable
	{
		public readonly string Adresar;
		public readonly List<Exception> Chyby = new List<Exception>();
		private static Control fPosel;
		private static readonly System.Collections.Concurrent.BlockingCollection<Action> fPrace = new System.Collections.Concurrent.BlockingCollection<Action>();
		private readonly ManualResetEvent fKonec = new ManualResetEvent(false);

		/// <summary>
		/// One UI thread for all tests: the program's shared dialogs (Zbozi.Form and the others)
		/// live on as long as the process.
		/// </summary>
		private static void SpustVlakno()
		{
			if (fPosel != null) return;
			ManualResetEvent pripraveno = new ManualResetEvent(false);
			Thread t = new Thread(() =>
			{
				fPosel = new Control();
				fPosel.CreateControl();
				pripraveno.Set();
				foreach (Action a in fPrace.GetConsumingEnumerable()) a();
			});
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
			pripraveno.WaitOne();
		}

		public static string ExeAdresar { get { return Path.GetDirectoryName(typeof(MainForm).Assembly.Location); } }

		private readonly string fIni;

		/// <summary>
		/// Starts the program; with aNovaDatabaze it has no database file and makes a new one.
		/// aNastaveni changes the settings read from Plantis.ini for this run.
		/// </summary>
		public static Aplikace Spust(Action<Config> aNastaveni = null, bool aNovaDatabaze = true)
		{
			return new Aplikace(aNastaveni, aNovaDatabaze);
		}

		private Aplikace(Action<Config> aNastaveni, bool aNovaDatabaze)
		{
			SpustVlakno();
			fIni = File.ReadAllText(Config.CfgFile());
			Adresar = Path.Combine(Path.GetTempPath(), "plantis-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Adresar, "Upload"));
			Directory.CreateDirectory(Path.Combine(Adresar, "Download"));
			if (aNovaDatabaze) File.Delete(Path.Combine(ExeAdresar, Config.DatabaseFileName));
			// The settings as a newly started program reads them from Plantis.ini.
			typeof(Config).GetField("fInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Config c = Config.Instance;
			c.UploadDir = Path.Combine(Adresar, "Upload");
			c.DownloadDir = Path.Combine(Adresar, "Download");
			c.PortTiskarny = Path.Combine(Adresar, "tiskarna.txt");
			if (aNastaveni != null) aNastaveni(c);

			MainForm.Hlavni = null;
			fPrace.Add(() =>
			{
				try { typeof(MainForm).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null); }
				catch (Exception e) { lock (Chyby) Chyby.Add(e); }
				fKonec.Set();
			});
			// No database file: the program makes an empty one and says so.
			if (aNovaDatabaze) Assert.StartsWith("Založena prázdná databáze", Zprava("OK"));
			Cekej(() => MainForm.Hlavni != null && MainForm.Hlavni.Visible);
		}

		public MainForm Hlavni { get { return MainForm.Hlavni; } }
		public UniDb Db { get { return MainForm.Hlavni.Db; } }

		/// <summary>Runs on the UI thread and waits for the result.</summary>
		public T V<T>(Func<T> aFunkce)
		{
			if (!fPosel.InvokeRequired) return aFunkce();
			if (fKonec.WaitOne(0)) throw new InvalidOperationException("The program has ended: " + string.Join("; ", Chyby));
			IAsyncResult r = fPosel.BeginInvoke(aFunkce);
			if (WaitHandle.WaitAny(new WaitHandle[] { r.AsyncWaitHandle, fKonec }, 30000) != 0)
			{
				if (r.IsCompleted) return (T)fPosel.EndInvoke(r);
				throw new TimeoutException("The UI thread did not answer: " + string.Join("; ", Chyby));
			}
			return (T)fPosel.EndInvoke(r);
		}

		public void V(Action aAkce)
		{
			V<object>(() => { aAkce(); return null; });
		}

		/// <summary>Starts on the UI thread without waiting, as a user's click that opens a modal dialog.</summary>
		public void Pozadi(Action aAkce)
		{
			fPosel.BeginInvoke(new Action(() =>
			{
				try { aAkce(); }
				catch (Exception e) { lock (Chyby) Chyby.Add(e); }
			}));
		}

		public void Cekej(Func<bool> aPodminka, int aMs = 20000)
		{
			DateTime konec = DateTime.Now.AddMilliseconds(aMs);
			while (!V(aPodminka))
			{
				if (fKonec.WaitOne(0)) throw new InvalidOperationException("The program has ended: " + string.Join("; ", Chyby));
				if (DateTime.Now > konec)
					throw new TimeoutException("The UI did not get there in time. Open: " + V(() => string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => f.GetType().Name + " '" + f.Text + "'"))) + " Errors: " + string.Join("; ", Chyby));
				Thread.Sleep(30);
			}
		}

		private Form Otevreny(Func<Form, bool> aPodminka)
		{
			return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && aPodminka(f));
		}

		/// <summary>Waits until a form of the type is open and returns it.</summary>
		public T Okno<T>() where T : Form
		{
			Form f = null;
			Cekej(() => (f = Otevreny(x => x is T)) != null);
			return (T)f;
		}

		/// <summary>Waits for a message box, answers it with the button (OK, Yes, No, Cancel) and returns its text.</summary>
		public string Zprava(string aTlacitko)
		{
			Form f = null;
			Cekej(() => (f = Otevreny(x => x.GetType().Name == "MessageBoxForm")) != null);
			return V(() =>
			{
				string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				Button b = f.Controls.OfType<Button>().First(x => x.Text == aTlacitko);
				f.BeginInvoke(new Action(b.PerformClick));
				return text;
			});
		}

		/// <summary>Inserts a row of values, in the table's column order, into the program's database.</summary>
		public void Vloz(string aTabulka, params object[] aHodnoty)
		{
			V(() =>
			{
				SqlCeCommand q = new SqlCeCommand("INSERT INTO " + aTabulka + " VALUES (" + string.Join(",", aHodnoty.Select(h => "?")) + ")", Db.Connection);
				foreach (object h in aHodnoty) q.Parameters.Add("p", SqlDbType.NVarChar).Value = h ?? DBNull.Value;
				q.ExecuteNonQuery();
			});
		}

		public int Pocet(string aTabulka, string aPodminka = "1=1")
		{
			return V(() => Db.QueryInt("SELECT CONVERT(integer,COUNT(*)) FROM " + aTabulka + " WHERE " + aPodminka));
		}

		/// <summary>
		/// A typed character reaching the focused control as the keyboard's WM_CHAR does: through
		/// its form's key preview, then its own KeyPress.
		/// </summary>
		public void Klavesa(Control aPrvek, char aZnak)
		{
			Pozadi(() => Volej(aPrvek, "ProcessKeyMessage", Message.Create(aPrvek.Handle, 0x102, (IntPtr)aZnak, IntPtr.Zero)));
		}

		/// <summary>Moves the grid's cursor to the row, once the grid has laid its rows out.</summary>
		public void Radek(DataGrid aGrid, int aRadek)
		{
			Cekej(() =>
			{
				try { aGrid.CurrentRowIndex = aRadek; }
				catch (IndexOutOfRangeException) { }
				return aGrid.CurrentRowIndex == aRadek;
			});
		}

		/// <summary>Waits until the program ends.</summary>
		public bool Skoncil(int aMs = 10000)
		{
			return fKonec.WaitOne(aMs);
		}

		public static T Pole<T>(object aObjekt, string aJmeno)
		{
			return (T)aObjekt.GetType().GetField(aJmeno, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(aObjekt);
		}

		public static object Volej(object aObjekt, string aMetoda, params object[] aParametry)
		{
			MethodInfo m = null;
			for (Type t = aObjekt.GetType(); m == null; t = t.BaseType)
				m = t.GetMethod(aMetoda, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			try { return m.Invoke(aObjekt, aParametry); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		/// <summary>Clicks a menu item or button of the form, found by its field name.</summary>
		public void Klikni(Form aForm, string aPrvek)
		{
			object o = V(() => Pole<object>(aForm, aPrvek));
			if (o is MenuItem) Pozadi(((MenuItem)o).PerformClick);
			else Pozadi(((Button)o).PerformClick);
		}

		public void Dispose()
		{
			try
			{
				if (!fKonec.WaitOne(0))
				{
					// The open dialogs are closed from the top one down, then the main window.
					Form f;
					while ((f = V(() => Otevreny(x => !(x is MainForm)))) != null)
					{
						V(() =>
						{
							foreach (Form x in new Form[] { f, MainForm.Hlavni })
							{
								FieldInfo smi = x.GetType().GetField("SmiRovnouZavrit", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
								if (smi != null) smi.SetValue(x, true);
							}
							f.DialogResult = DialogResult.Cancel;
						});
						Form zavreny = f;
						Cekej(() => !zavreny.Visible);
					}
					V(() => MainForm.Hlavni.SmiRovnouZavrit = true);
					Pozadi(MainForm.Hlavni.Close);
					if (!fKonec.WaitOne(10000)) throw new TimeoutException("The program did not end.");
				}
				if (MainForm.Hlavni != null) MainForm.Hlavni.Db.Connection.Close();
			}
			finally
			{
				File.WriteAllText(Config.CfgFile(), fIni);
				try { Directory.Delete(Adresar, true); } catch { }
			}
		}
	}
}
