/*
 * Makes sure the SQLite database file exists when the component starts. If the file at
 * dbconnection.getFileLocation() is already there, Start only opens and closes a connection.
 * Otherwise it creates the file and builds the schema on one shared connection, in a fixed order
 * of table builders. Each builder returns early when dbconnection.TableExists reports its table.
 * Besides empty patient, result and session tables, it seeds a gait reference table with fourteen
 * fixed rows, two curve tables with two placeholder rows each, and a Settings table with one
 * version row.
 */
using UnityEngine;
using System.Data;
using Mono.Data.Sqlite;


public class dbinitialization : MonoBehaviour {

	/// <summary>
	/// Unity calls Start once, before the first frame update of an enabled component. The table
	/// builders run only on the branch where the file is absent.
	/// </summary>
	void Start () {

		// Only the file's presence is tested here. A file that exists, whatever tables it holds,
		// goes through the open-and-close branch and gets no table checks.
		if ( System.IO.File.Exists(dbconnection.getFileLocation()))
		{
			//si la base de datos existe, cierro la conexion para evitar fallos por bloqueo
			IDbConnection aux=dbconnection.openConection();
			aux.Close();
			return;
		}
	
		// Logs to the Unity console, so a first run with a fresh database can be recognised in the
		// log.
		Debug.Log ("Creating Database");
		// CreateDatabase hands back the connection it opened and still holds open. Start owns it
		// from here and must close it.
		IDbConnection dbconn = CreateDatabase();
		dbconn.Close();
	}
	
	
	/// <summary>
	/// Creates the empty database file first, then opens one connection that every builder reuses
	/// without closing. The schema declares no foreign keys, so the order of the builder calls is
	/// not enforced by the database itself.
	/// </summary>
	IDbConnection CreateDatabase() {
	
		// Creates an empty SQLite database file at the same path that dbconnection.openConection
		// then opens.
		SqliteConnection.CreateFile(dbconnection.getFileLocation());
		IDbConnection dbconn = dbconnection.openConection();

		//Patient and session tables
        CreateTablePatients(dbconn);
        CreateTableResultUpperLimb(dbconn);
        CreateTableSession(dbconn);
		
		//Modelo de marcha que se emplea en la valoración de la misma
		CreateMarchaPatron(dbconn);
		CreateMarchaGraphPatron(dbconn);
		CreateMarchaGraphPatronKinematics(dbconn);

		// Settings is built last and seeded with a single row whose version value is 1.
		CreateTableSettings(dbconn);

		// The connection is returned still open; closing it is the caller's job, as Start does.
		return dbconn;
	}
	
	/// <summary>
	/// The existence check goes through dbconnection.TableExists rather than through dbconn.
	/// Returning early keeps CREATE TABLE from failing on a table that already exists.
	/// </summary>
	void CreateTablePatients(IDbConnection dbconn) {
		if(dbconnection.TableExists("Patient")) return;

		string sqlQuery;
		// name, birthdate and pathology are NOT NULL, so an insert without them fails. birthdate
		// is kept as TEXT. With AUTOINCREMENT, SQLite never reuses an idPatient, even after the
		// row with the highest id is deleted.
		sqlQuery= "CREATE TABLE 'Patient' (" +
						"'idPatient' INTEGER PRIMARY KEY AUTOINCREMENT, " +
						"'name' TEXT NOT NULL, 'birthdate' TEXT NOT NULL, " +
						"'gender' INTEGER , " +
						"'pathology' TEXT NOT NULL , " +
						"'height' INTEGER, 'weight' INTEGER, " +
						"'description' TEXT, " +
						"'active' BOOLEAN" +
						")";
		
		IDbCommand dbcmd = dbconn.CreateCommand();
		dbcmd.CommandText = sqlQuery;
		dbcmd.ExecuteNonQuery ();
	}

	/// <summary>
	/// Makes a one-column table with no key and puts the version row in it. The early return means
	/// that row is inserted only when the table is created in this call, so repeated starts do not
	/// add rows.
	/// </summary>
	void CreateTableSettings(IDbConnection dbconn)
	{
		if (dbconnection.TableExists ("Settings")) {
			return;
		}

		var sqlQuery = "CREATE TABLE 'Settings' (" +
			"'version' INTEGER " +
			")";

		IDbCommand dbcmd = dbconn.CreateCommand ();
		dbcmd.CommandText = sqlQuery;
		dbcmd.ExecuteNonQuery ();

		// The same command object is reused; only its text changes between the CREATE and the
		// INSERT.
		dbcmd.CommandText = "INSERT INTO Settings (version) VALUES (1)";
		dbcmd.ExecuteNonQuery ();
	}

	/// <summary>
	/// idUser, idExercise and session are plain integers with no declared link to other tables, so
	/// the database does not check that they match existing rows. cameraData, results and
	/// resultsCinem are free TEXT.
	/// </summary>
	void CreateTableResultUpperLimb(IDbConnection dbconn) {
		if(dbconnection.TableExists("Result")) return;

		string sqlQuery;
		sqlQuery= "CREATE TABLE 'Result' (" +
						"'idData' INTEGER PRIMARY KEY AUTOINCREMENT, " +
						 "'idUser' INTEGER, 'idExercise'    INTEGER, " +
						  "'cameraData' TEXT, " +
						   "'results' TEXT," +
						   "'resultsCinem' TEXT, " +
						    "'repetition' INTEGER, 'session' INTEGER" +
						")";
		
		IDbCommand dbcmd = dbconn.CreateCommand();
		dbcmd.CommandText = sqlQuery;
		dbcmd.ExecuteNonQuery ();
	}

	/// <summary>
	/// idPatient is a plain integer with no foreign key. Because comments is NOT NULL with a
	/// default, an insert that leaves comments out still succeeds. In SQLite a BOOLEAN column has
	/// numeric affinity, so finished is stored as a number.
	/// </summary>
	void CreateTableSession(IDbConnection dbconn) {
		if(dbconnection.TableExists("Session")) return;

		string sqlQuery;
		sqlQuery= "CREATE TABLE 'Session' (" +
						"'idSession' INTEGER PRIMARY KEY AUTOINCREMENT, " +
						"'date'  TEXT," +
						"'idPatient' INTEGER, " +
						"'comments' TEXT NOT NULL DEFAULT '', " +
						"'finished' BOOLEAN" +
						")";
		
		IDbCommand dbcmd = dbconn.CreateCommand();
		dbcmd.CommandText = sqlQuery;
		dbcmd.ExecuteNonQuery ();
	}

	/// <summary>
	/// Creates the gait reference table and fills it with fixed reference rows. The early return
	/// matters for more than the CREATE: it also keeps the inserts with explicit ids 1 to 14 from
	/// running against an existing table, where they would collide with the primary key.
	/// </summary>
	void CreateMarchaPatron(IDbConnection dbconn){
		if(dbconnection.TableExists("valoracionMarchaPatron")) return;
		
		string sqlQuery;
		// The table has 70 columns in this order: id, nombre, edad and tipo, then 46 float columns
		// from velocidad to angRodillasDer, then 20 text columns from caderaIzq to tiempoDer.
		// SQLite does not enforce the length in text(1073741823). COLLATE NOCASE makes comparisons
		// on those columns ignore ASCII case.
		sqlQuery = "CREATE TABLE IF NOT EXISTS 'valoracionMarchaPatron' (" +
				"\t'id'\tinteger NOT NULL," +
				"\t'nombre'\tchar(100) COLLATE NOCASE," +
				"\t'edad'\tchar(100) COLLATE NOCASE," +
				"\t'tipo'\tchar(100) COLLATE NOCASE," +
				"\t'velocidad'\tfloat," +
				"\t'longZancada'\tfloat," +
				"\t'longZancadaIzq'\tfloat," +
				"\t'longZancadaDer'\tfloat," +
				"\t'tZancada'\tfloat," +
				"\t'tZancadaIzq'\tfloat," +
				"\t'tZancadaDer'\tfloat," +
				"\t'longPaso'\tfloat," +
				"\t'longPasoIzq'\tfloat," +
				"\t'longPasoDer'\tfloat," +
				"\t'tPaso'\tfloat," +
				"\t'tPasoIzq'\tfloat," +
				"\t'tPasoDer'\tfloat," +
				"\t'anchoPaso'\tfloat," +
				"\t'anchoPasoIzq'\tfloat," +
				"\t'anchoPasoDer'\tfloat," +
				"\t'cadencia'\tfloat," +
				"\t'angPasoDer'\tfloat," +
				"\t'angPasoIzq'\tfloat," +
				"\t'angPasoDerBal'\tfloat," +
				"\t'angPasoIzqBal'\tfloat," +
				"\t'tOscIzq'\tfloat," +
				"\t'tOscDer'\tfloat," +
				"\t'tApoyoMonopodalIzq'\tfloat," +
				"\t'tApoyoMonopodalDer'\tfloat," +
				"\t'tApoyoBipodal1'\tfloat," +
				"\t'tApoyoBipodal2'\tfloat," +
				"\t'tApoyoBipodal'\tfloat," +
				"\t'tApoyoBipodalPor'\tfloat," +
				"\t'tOscIzqPor'\tfloat," +
				"\t'tOscDerPor'\tfloat," +
				"\t'tApoyoMonopodalIzqPor'\tfloat," +
				"\t'tApoyoMonopodalDerPor'\tfloat," +
				"\t'tDespegueIzq'\tfloat," +
				"\t'tDespegueDer'\tfloat," +
				"\t'tDespegue'\tfloat," +
				"\t'asimetriaSanoPar'\tfloat," +
				"\t'pelvicDropIzq'\tfloat," +
				"\t'pelvicDropDer'\tfloat," +
				"\t'diferencia'\tfloat," +
				"\t'pelvicRotIzq'\tfloat," +
				"\t'pelvicRotDer'\tfloat," +
				"\t'abdaddCaderaIzq'\tfloat," +
				"\t'abdaddCaderaDer'\tfloat," +
				"\t'angRodillasIzq'\tfloat," +
				"\t'angRodillasDer'\tfloat," +
				"\t'caderaIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'caderaDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'caderaSagitalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'caderaSagitalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaSagitalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaSagitalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloSagitalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloSagitalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'caderaFrontalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'caderaFrontalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaFrontalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'rodillaFrontalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloFrontalCinematicIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tobilloFrontalCinematicDer'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tiempoIzq'\ttext(1073741823) COLLATE NOCASE," +
				"\t'tiempoDer'\ttext(1073741823) COLLATE NOCASE," +
				"\tPRIMARY KEY('id' AUTOINCREMENT)" +
				")";
		
		// The CREATE runs before the inserts, on the same connection.
		IDbCommand dbcmd = dbconn.CreateCommand();
		dbcmd.CommandText = sqlQuery;
		dbcmd.ExecuteNonQuery ();
		
		//Valoracion normal de la marcha
		string[] sqlInserts = {
			"INSERT INTO 'valoracionMarchaPatron' VALUES (1,'10-19','10','0',1.144258584,1.212359844,1.23908509,1.183846918,1.064661529,1.06453643,1.059369951,0.618817969,0.619431005,0.618204932,0.531861426,0.527119343,0.536603508,0.105644266,0.107304938,0.103983609,113.6242703,8.383091809,3.20971009,18.53705564,13.40153673,0.411443709,0.409775484,0.409775484,0.411443709,0.141013786,0.134732506,0.274167656,26.21939986,37.17193849,36.60866216,36.60866216,37.17193849,0.452845282,0.40563828,0.429241788,0.037361955,1.234782186,1.235180399,0.133563446,0.137072777,0.136310702,6.878346069,5.777520441,171.6476344,179.1817009,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (2,'10-19','10','1',0.110050064,0.10125214,0.127149065,0.107310155,0.083902518,0.093317637,0.086719324,0.047014553,0.048735717,0.049344386,0.042657554,0.047983684,0.048166309,0.025345869,0.029910508,0.028979865,8.547653574,15.0537116,18.86347235,22.61995548,22.26438537,0.036702875,0.043468704,0.043468704,0.036702875,0.047896638,0.036965051,0.065996809,4.810602086,3.843318624,3.541683154,3.541683154,3.843318624,0.11259585,0.165042956,0.11908803,0.018510686,0.090675146,0.091278443,0.009605247,0.009541083,0.009484531,2.518954003,2.139534234,26.72929842,0.627770215,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (3,'20-29','20','0',1.150471938,1.302062582,1.322598432,1.279362789,1.142648932,1.146875204,1.135155108,0.656161488,0.668635039,0.643687933,0.569956055,0.579427702,0.560484415,0.117542782,0.106013858,0.129071709,106.2300219,7.106264375,1.675442794,19.99452842,17.14250661,0.42400351,0.427729797,0.427729797,0.42400351,0.147628771,0.152901774,0.301283371,26.47847123,36.10602078,37.41550797,37.41550797,36.10602078,0.495969423,0.484452955,0.490211194,0.073131739,1.291939865,1.292257454,0.148773491,0.153322606,0.153134138,6.008646702,5.459764416,177.2298568,179.2067059,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (4,'20-29','20','1',0.141908085,0.104523888,0.11789558,0.10465932,0.101270993,0.102175399,0.101620637,0.057102895,0.074447143,0.072131461,0.049938921,0.055668208,0.076302638,0.028653345,0.034475856,0.03260726,9.046817959,12.95442043,8.310355529,21.98429036,25.21867758,0.095019082,0.072296514,0.072296514,0.095019082,0.042168101,0.041787702,0.074012055,12.2795585,16.5820457,17.15860768,17.15860768,16.5820457,0.274658639,0.263330838,0.267313501,0.14818535,0.120242102,0.121290928,0.013203939,0.013960775,0.014098914,2.620008467,2.116278562,37.92762115,36.95623026,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (5,'30-39','30','0',1.151790683,1.292045399,1.31270223,1.264917066,1.12846782,1.122626287,1.141902783,0.646850886,0.649579595,0.644122166,0.563564317,0.570719485,0.556409145,0.123620242,0.116089427,0.131151052,107.0854231,5.539947107,0.65609233,19.05764182,19.99955193,0.429184157,0.428011752,0.428011752,0.429184157,0.143176409,0.14506716,0.287666136,25.74622384,37.37690464,36.87687099,36.87687099,37.37690464,0.504517222,0.497849575,0.501183398,0.034679082,1.261404574,1.26131798,0.154088368,0.15740295,0.158032445,6.268399452,6.137147257,153.6941298,166.1256698,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (6,'30-39','30','1',0.109089913,0.09595193,0.090355449,0.100117896,0.083265176,0.075702851,0.10358174,0.043700349,0.048721437,0.044398497,0.041254733,0.053947312,0.046065784,0.024498268,0.032563746,0.02937165,7.946078499,13.67450406,10.46296314,20.51392961,15.76185168,0.03421055,0.174951275,0.174951275,0.03421055,0.03879555,0.03820715,0.069269877,12.9521999,17.85721971,17.51092209,17.51092209,17.85721971,0.237015416,0.242080862,0.23726958,0.015762052,0.1311933,0.133462637,0.012181605,0.011436013,0.011671168,2.415996054,2.49326509,49.88353884,35.98113108,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (7,'40-49','40','0',1.19125937,1.28259894,1.295231157,1.263692817,1.086174869,1.084778809,1.0866298,0.64028301,0.637281787,0.643284241,0.541784766,0.543310375,0.540259146,0.109409529,0.112154015,0.106665044,111.5220833,7.303908196,4.306757769,16.37720051,15.43644176,0.419220092,0.41228141,0.41228141,0.419220092,0.143355897,0.144413496,0.287691546,27.31816178,37.58004782,35.10179098,35.10179098,37.58004782,0.482328292,0.443829531,0.463078907,0.046373145,1.212693983,1.215571395,0.143652157,0.147832343,0.147659126,5.271165465,6.209300007,162.0007849,164.1585791,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (8,'40-49','40','1',0.150001787,0.130963655,0.143779817,0.125391388,0.086702109,0.08568591,0.105285548,0.063098286,0.069271841,0.065924575,0.04436756,0.061578142,0.049267887,0.023051569,0.031460246,0.030280384,9.113625306,12.64248144,11.05223685,31.105543,26.86282051,0.087898598,0.089399688,0.089399688,0.087898598,0.090629127,0.046480483,0.098015362,13.83311591,17.65401415,16.76941632,16.76941632,17.65401415,0.260221235,0.238990639,0.246096841,0.032775541,0.104360385,0.104997737,0.013325156,0.013789618,0.013589751,2.272298279,2.372477776,41.27592114,38.00515251,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (9,'50-59','50','0',1.179181371,1.294318794,1.302189618,1.259341672,1.113486376,1.114927768,1.107672603,0.640751499,0.616710016,0.664792992,0.555347934,0.534975108,0.57572075,0.120138044,0.117930441,0.122345648,109.2325999,10.31089833,-1.183152944,20.03435768,7.920156367,0.427680507,0.421327012,0.421327012,0.427680507,0.151998941,0.149709866,0.30030706,27.14801031,36.38034862,36.4716404,36.4716404,36.38034862,0.523138019,0.45855923,0.490848618,0.072743681,1.184546647,1.182902903,0.151264164,0.154121647,0.154170352,5.096240808,6.500168483,159.0117668,168.4268591,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (10,'50-59','50','1',0.192625728,0.142067044,0.299268372,0.134600823,0.119426563,0.260462849,0.116584892,0.070889778,0.102617551,0.122904765,0.059538113,0.092238862,0.121628984,0.034914567,0.043962925,0.03185663,12.38415909,11.56125676,9.392907385,20.8256597,24.47282206,0.150284934,0.149485378,0.149485378,0.150284934,0.060089879,0.044040569,0.093269809,14.4586772,18.3028336,18.52318443,18.52318443,18.3028336,0.261688099,0.24644091,0.248890861,0.169741291,0.267740225,0.123478223,0.016073592,0.034459105,0.015401462,2.596228538,2.793034539,52.14865126,34.93836512,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (11,'60-69','60','0',1.053849569,1.184719883,1.215059882,1.1490725,1.128255471,1.134885309,1.125219214,0.596735352,0.55125205,0.64221867,0.562272202,0.541059827,0.583484583,0.096440237,0.099397786,0.09348268,107.1749806,3.233732875,3.4710775,10.44519043,8.526730667,0.435887904,0.424925654,0.424925654,0.435887904,0.183015477,0.160052516,0.341158164,28.83656978,36.12773707,35.03569218,35.03569218,36.12773707,0.44298251,0.418668389,0.430825449,0.162684616,1.167763273,1.166880041,0.152755963,0.155506411,0.156733486,4.885457319,7.707680673,152.2138333,175.5768972,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (12,'60-69','60','1',0.153456462,0.176156617,0.180356155,0.304791265,0.084374473,0.080183456,0.257059685,0.085140861,0.212987088,0.201286337,0.044334992,0.170376433,0.141909236,0.038771671,0.05743762,0.035380815,8.332771273,12.36174036,19.09631185,41.58132616,40.71991713,0.101011641,0.099633685,0.099633685,0.101011641,0.098370491,0.041088321,0.127326878,11.24773874,11.35948732,11.18033461,11.18033461,11.35948732,0.245627826,0.234772049,0.236718112,0.353644746,0.129097083,0.274901393,0.013312931,0.012320308,0.035006355,2.463206418,3.43734917,47.92216312,38.31317065,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (13,'>70','70','0',0.937754102,1.086237041,1.092735542,1.079738489,1.178799872,1.18355957,1.174040091,0.540613463,0.540365429,0.540861489,0.58833945,0.578949221,0.597729673,0.119681525,0.119051746,0.120311305,103.094596,12.55456318,-12.0069024,9.558543356,11.74364859,0.413913436,0.44193282,0.44193282,0.413913436,0.21605496,0.17264747,0.387427452,30.73295878,34.06956772,35.19747222,35.19747222,34.06956772,0.464679842,0.440428729,0.452554279,0.042053361,1.20668435,1.20789045,0.154861145,0.156949066,0.156608368,7.268078657,7.627269566,169.6382452,174.293122,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)",
			"INSERT INTO 'valoracionMarchaPatron' VALUES (14,'>70','70','1',0.185526999,0.151304469,0.153651142,0.154102339,0.137849973,0.134248914,0.145582813,0.071238731,0.079327971,0.068929018,0.069355986,0.082537144,0.08041241,0.0419799,0.04900059,0.044084555,10.61093089,19.78891096,27.93326403,37.062699,19.52955454,0.040541566,0.048104294,0.048104294,0.040541566,0.102632419,0.05748184,0.14730169,9.140580408,8.085788334,8.731681156,8.731681156,8.085788334,0.264843738,0.250773267,0.250135597,0.018304543,0.105984479,0.107637889,0.011703302,0.012281908,0.011555851,4.049124081,3.551550209,19.2294714,16.12112456,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)"
		};

		// Each INSERT gives values by position with no column list, so it must supply all 70
		// columns in declaration order. Row 1, for example, has id 1, nombre '10-19', edad '10'
		// and tipo '0', then 46 floats, where the 17th, 113.6242703, lands in cadencia, then 20
		// NULLs for the text curve columns. Adding or reordering a column in the CREATE would
		// break every one of these statements.
		foreach (var sql in sqlInserts) {
			// Each statement runs on its own, outside any transaction. If one fails partway
			// through, the rows already inserted stay.
			var cmd = dbconn.CreateCommand();
			cmd.CommandText = sql;
			cmd.ExecuteNonQuery();
		}
		
	}

	//Curvas de referencia de la marcha (las columnas de curvas de valoracionMarchaPatron)
	void CreateMarchaGraphPatron(IDbConnection dbconn){
		// A new table needs no curve data beyond the placeholder rows that CreateCurveTable
		// writes. Returning here leaves an existing table and its rows untouched.
		if(dbconnection.TableExists("valoracionMarchaGraficasPatron")) return;

		// Each name becomes a left and a right column, so "cadera" gives caderaIzq and caderaDer.
		// These ten names give 20 TEXT columns. The age column here is named edad and declared
		// INTEGER.
		string[] curves = { "cadera", "rodilla", "tobillo", "caderaSagitalCinematic", "rodillaSagitalCinematic", "tobilloSagitalCinematic",
			"caderaFrontalCinematic", "rodillaFrontalCinematic", "tobilloFrontalCinematic", "tiempo" };
		CreateCurveTable(dbconn, "valoracionMarchaGraficasPatron", "edad", curves);
	}

	//Curvas cinematicas de referencia, una por serie de la pantalla de resultados
	void CreateMarchaGraphPatronKinematics(IDbConnection dbconn){
		if(dbconnection.TableExists("valoracionMarchaKinematics")) return;

		// Thirteen names, used exactly as written, give 26 TEXT columns. The age column in this
		// table is called anios.
		string[] curves = { "trunkObliquity", "trunkTilt", "trunRotation", "pelvicObliquity", "pelvicTilt", "pelvicRotation", "abAdCadera",
			"caderaSagitalCinematic", "valVarRodilla", "rodillaSagitalCinematic", "cadera", "rodilla", "tobillo" };
		CreateCurveTable(dbconn, "valoracionMarchaKinematics", "anios", curves);
	}

	/// <summary>
	/// A table of ";"-separated curves, a left and a right column per name, with a mean row (tipo
	/// 0) and a deviation row (tipo 1) per age band. There are no reference curves yet: the rows for
	/// age band 10, the only one read, hold the placeholder curve "0;0".
	/// </summary>
	void CreateCurveTable(IDbConnection dbconn, string table, string ageColumn, string[] curves){
		// Builds two strings in parallel: columns for the INSERT list and definitions for the
		// CREATE. Each piece starts with ", " so it can be appended after the fixed columns. For
		// curves {"cadera"}, columns becomes ", 'caderaIzq', 'caderaDer'" and definitions becomes
		// ", 'caderaIzq' TEXT, 'caderaDer' TEXT".
		string columns = "", definitions = "";
		foreach (string curve in curves) {
			columns += ", '" + curve + "Izq', '" + curve + "Der'";
			definitions += ", '" + curve + "Izq' TEXT, '" + curve + "Der' TEXT";
		}

		IDbCommand dbcmd = dbconn.CreateCommand();
		// This method does no existence check of its own; it relies on its callers to check first.
		// Table and column names are joined into the SQL text because SQL parameters can only
		// stand for values, not identifiers.
		dbcmd.CommandText = "CREATE TABLE '" + table + "' ('id' INTEGER PRIMARY KEY AUTOINCREMENT, '" + ageColumn + "' INTEGER, 'tipo' INTEGER" + definitions + ")";
		dbcmd.ExecuteNonQuery();

		// Runs two passes, writing one row with tipo 0 and one with tipo 1.
		for (int tipo = 0; tipo < 2; tipo++) {
			// A new command for each row means the parameter collection starts empty every time,
			// instead of gathering a second tipo and curve from the previous pass.
			dbcmd = dbconn.CreateCommand();
			// Repeats ", $curve" once per column, two per name. For the ten names in
			// CreateMarchaGraphPatron that is 20 placeholders, matching the 20 columns listed. The
			// age value 10 is written into the SQL as a literal.
			dbcmd.CommandText = "INSERT INTO '" + table + "' ('" + ageColumn + "', 'tipo'" + columns + ") VALUES (10, $tipo" + string.Concat(System.Linq.Enumerable.Repeat(", $curve", curves.Length * 2)) + ")";

			// Binds the loop counter to the $tipo placeholder as a 32-bit integer.
			IDbDataParameter param = dbcmd.CreateParameter();
			param.DbType = DbType.Int32;
			param.ParameterName = "tipo";
			param.Value = tipo;
			dbcmd.Parameters.Add(param);

			// All the $curve placeholders share this one parameter name, so one parameter fills
			// every curve column of the row with the same text.
			param = dbcmd.CreateParameter();
			param.DbType = DbType.String;
			param.ParameterName = "curve";
			param.Value = "0;0";
			dbcmd.Parameters.Add(param);

			// Each row is inserted as a separate statement, outside any transaction.
			dbcmd.ExecuteNonQuery();
		}
	}
	

}
