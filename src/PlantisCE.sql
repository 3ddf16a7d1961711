/* Struktura databáze terminálu. Příkaz končí řádkem zakončeným středníkem. */

CREATE TABLE ConfigLocal (AktPobocka smallint, AktLokace smallint, Terminal smallint, VerzeDat smallint);
INSERT INTO ConfigLocal (AktPobocka, AktLokace, Terminal, VerzeDat) VALUES (1, 1, 1, 1);
CREATE TABLE PouzitaCisla (Terminal smallint NOT NULL, Kod smallint NOT NULL, MinuleCislo int, PRIMARY KEY (Terminal, Kod));

/* Doklady: hlavičky (…1) a řádky (…2) */

CREATE TABLE Prodej1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, OdberatelPobocka smallint, OdberatelKod int, Datum datetime, Popis nvarchar(50), Status smallint, SlevaProcent numeric(14,4), Maloobchodni nvarchar(1), CisloDokladu nvarchar(20), PRIMARY KEY (Terminal, Kod));
CREATE TABLE Prodej2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, Typ smallint, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), JednCena numeric(14,4), CelkCena numeric(14,4), CenaObsahujeDPH nvarchar(1), Popis nvarchar(50), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Prodej1 (Terminal, Kod) ON DELETE CASCADE);
CREATE TABLE Objed1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, OdberatelPobocka smallint, OdberatelKod int, Datum datetime, Popis nvarchar(50), Status smallint, SlevaProcent numeric(14,4), Maloobchodni nvarchar(1), CisloDokladu nvarchar(20), PRIMARY KEY (Terminal, Kod));
CREATE TABLE Objed2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, Typ smallint, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), JednCena numeric(14,4), CelkCena numeric(14,4), CenaObsahujeDPH nvarchar(1), Popis nvarchar(50), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Objed1 (Terminal, Kod) ON DELETE CASCADE);
CREATE TABLE Nabid1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, OdberatelPobocka smallint, OdberatelKod int, Datum datetime, Popis nvarchar(50), Status smallint, SlevaProcent numeric(14,4), Maloobchodni nvarchar(1), CisloDokladu nvarchar(20), PRIMARY KEY (Terminal, Kod));
CREATE TABLE Nabid2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, Typ smallint, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), JednCena numeric(14,4), CelkCena numeric(14,4), CenaObsahujeDPH nvarchar(1), Popis nvarchar(50), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Nabid1 (Terminal, Kod) ON DELETE CASCADE);
CREATE TABLE Invent1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, Datum datetime, Popis nvarchar(50), Status smallint, PRIMARY KEY (Terminal, Kod));
CREATE TABLE Invent2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), Mnozstvi2 numeric(14,4), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Invent1 (Terminal, Kod) ON DELETE CASCADE);
CREATE TABLE Likvid1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, Datum datetime, Popis nvarchar(50), Status smallint, PRIMARY KEY (Terminal, Kod));
CREATE TABLE Likvid2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Likvid1 (Terminal, Kod) ON DELETE CASCADE);
CREATE TABLE Vydejka1 (Terminal smallint NOT NULL, Kod int NOT NULL, UserPobocka smallint, UserKod smallint, Datum datetime, Popis nvarchar(50), Status smallint, PRIMARY KEY (Terminal, Kod));
CREATE TABLE Vydejka2 (Terminal smallint NOT NULL, Kod int NOT NULL, Radek smallint NOT NULL, ZboziDetPobocka smallint, ZboziDetKod int, OdkudPobocka smallint, OdkudLokace smallint, PartiePobocka smallint, PartieKod int, Mnozstvi numeric(14,4), PRIMARY KEY (Terminal, Kod, Radek), FOREIGN KEY (Terminal, Kod) REFERENCES Vydejka1 (Terminal, Kod) ON DELETE CASCADE);

/* Importované tabulky, každá s kontrolním součtem Hash */

CREATE TABLE Pobocky (Kod smallint NOT NULL PRIMARY KEY, Pobocka nvarchar(50), Zkratka nvarchar(10), Hash int);
CREATE TABLE Lokace (Pobocka smallint NOT NULL, Kod smallint NOT NULL, Lokace nvarchar(50), Zkratka nvarchar(10), Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE Jednotky (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE Meny (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE Jazyky (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE Zeme (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE OdbRabat (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE TypZakazky (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE Odberat (Pobocka smallint NOT NULL, Kod int NOT NULL, Jmeno1 nvarchar(50), Jmeno2 nvarchar(50), HlKod nvarchar(10), Ulice nvarchar(50), Psc nvarchar(10), Mesto nvarchar(50), Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE SazbyDph (Kod int NOT NULL PRIMARY KEY, Sazba numeric(14,4), Hash int);
CREATE TABLE SpecZbozi (Kod int NOT NULL PRIMARY KEY, Specifikace nvarchar(20), NalozeniCCPlata numeric(14,4), Hash int);
CREATE TABLE TypZbozi (Kod int NOT NULL PRIMARY KEY, Hash int);
CREATE TABLE Users (Pobocka smallint NOT NULL, Kod smallint NOT NULL, Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE Zbozi (Pobocka smallint NOT NULL, Kod int NOT NULL, Nazev1 nvarchar(50), Nazev2 nvarchar(50), KodJmena nvarchar(8), KodDPH int, Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE ZboziFoto (ZboziPobocka smallint NOT NULL, ZboziKod int NOT NULL, Hash int, PRIMARY KEY (ZboziPobocka, ZboziKod));
CREATE TABLE ZboziDet (Pobocka smallint NOT NULL, Kod int NOT NULL, ZboziPobocka smallint, ZboziKod int, Velikost nvarchar(20), Spec1 int, Spec2 nvarchar(20), Spec3 nvarchar(20), CenaProd numeric(14,4), CenaMaloProd numeric(14,4), EAN nvarchar(13), EAN2 nvarchar(13), EAN3 nvarchar(13), EAN4 nvarchar(13), EAN5 nvarchar(13), NalozeniCCVoziku numeric(14,4), Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE ZboziDetFoto (ZboziDetPobocka smallint NOT NULL, ZboziDetKod int NOT NULL, Hash int, PRIMARY KEY (ZboziDetPobocka, ZboziDetKod));
CREATE TABLE Partie (Pobocka smallint NOT NULL, Kod int NOT NULL, Hash int, PRIMARY KEY (Pobocka, Kod));
CREATE TABLE Zasoba (ZboziDetPobocka smallint NOT NULL, ZboziDetKod int NOT NULL, KdePobocka smallint NOT NULL, KdeLokace smallint NOT NULL, PartiePobocka smallint NOT NULL, PartieKod int NOT NULL, Fyzicka numeric(14,4), Objednavky numeric(14,4), Hash int, PRIMARY KEY (ZboziDetPobocka, ZboziDetKod, KdePobocka, KdeLokace, PartiePobocka, PartieKod));
CREATE TABLE ConfigGlobal (Kod int NOT NULL PRIMARY KEY, Hash int);
