	/*
	 * Keeps a list of independent symbols and a map of keyed dependent symbols, stored in
	 * DataCache under SYMBOLS and written through StreamingAssets as symbols.json. Get returns the
	 * cached instance, or else loads the file, or else creates and saves an empty one. Every Init
	 * and every public add, remove or set method ends in Save, which refreshes both the cache and
	 * the file; AffectIndependentSymbol on its own does not.
	 */
	using System;
	using System.Collections.Generic;
	using AlreNor.Libs.JSON;
	using AlreNor.Services.DevTools.Cache;
	using AlreNor.Services.GamingCloud;
	using AlreNor.Tools.Unity;
	using RSG;
	using System.Linq;

	namespace AlreNor.Services.DevTools
	{
		public class SymbolsManager : JSONBasedClass
		{
			public const string CACHE_KEY = "SYMBOLS";
			public const string FILE_PATH = "symbols.json";
			// Properties
			private readonly List<string> _independentSymbols;
			private readonly Dictionary<string, string> _dependentSymbols;

			public SymbolsManager() {
				_independentSymbols = new List<string> ();
				_dependentSymbols = new Dictionary<string, string> ();
			}

			/// <summary>
			/// Init runs only after the parameterless constructor has created the collections it
			/// fills.
			/// </summary>
			public SymbolsManager(JSONObject json):this(){
				Init (json);
			}

			#region public methods

			public static IPromise<SymbolsManager> Get()
			{
				var manager = DataCache.GetOne<SymbolsManager>(CACHE_KEY);
				if (manager != null)
					return Promise<SymbolsManager>.Resolved(manager);

				return StreamingAssets.GetObject(FILE_PATH).Then(json =>
				{
					return Promise<SymbolsManager>.Resolved(new SymbolsManager(json.AsObject));
				}).Catch(a =>
				{
					manager = new SymbolsManager();
					manager.Save();
					return Promise<SymbolsManager>.Resolved(manager);
				});
			}

			public override void Init (JSONObject json)
			{
				// A missing key leaves that collection as it was rather than clearing it, so
				// partial JSON replaces only the parts it names.
				var jsonSymbols = json["independentSymbols"] == null ? null : json["independentSymbols"].AsArray;
				var jsonDependentSymbols = json["dependentSymbols"] == null ? null : json["dependentSymbols"].AsObject;
				
				if (jsonSymbols != null)
				{
					_independentSymbols.Clear ();
					foreach (JSONNode node in jsonSymbols)
					{
						_independentSymbols.Add (node.AsString);
					}
				}

				if (jsonDependentSymbols != null)
				{
					_dependentSymbols.Clear ();
					foreach (var key in jsonDependentSymbols.Keys)
					{
						_dependentSymbols.Add(key,(string)jsonDependentSymbols[key]);
					}
				}
				
				// Building a manager from JSON therefore writes the cache and the file too, even
				// right after Get has loaded that same file.
				Save ();
			}

			public override JSONObject ToJSON ()
			{
				var jsonArray = new JSONArray ();
				var jsonDependentSymbol = new JSONObject ();
				
				foreach (var symbol in _independentSymbols)
				{
					jsonArray.Add (symbol);
				}

				foreach (var kvp in _dependentSymbols)
				{
					jsonDependentSymbol[kvp.Key] = kvp.Value;
				}
				
				return new JSONObject {
					{ "independentSymbols", jsonArray},
					{ "dependentSymbols", jsonDependentSymbol}
				};
			}

			public void Save()
			{
				DataCache.CacheOne(CACHE_KEY,this);
				StreamingAssets.SaveObject(FILE_PATH,ToJSON());
				
				var symbols = new List<string>();

				if (_independentSymbols.Count > 0)
				{
					symbols.Add(_independentSymbols.Aggregate((a, b) => a + ";" + b));
				}
				
				if (_dependentSymbols.Values.Count > 0)
				{
					symbols.Add(_dependentSymbols.Values.Aggregate((a, b) => a + ";" + b));
				}

				if (symbols.Count > 0)
				{
					symbols
						.Aggregate((a, b) => a + ";" + b);
				}
				else
				{
					var result = string.Empty;
				}
			}
			
			public void AddIndependentSymbol (string symbol)
			{
				AffectIndependentSymbol (symbol, true);
				Save ();
			}

			public void RemoveIndependentSymbol (string symbol)
			{
				AffectIndependentSymbol (symbol, false);
				Save ();
			}

			public void AddIndependentSymbols (IEnumerable<string> symbols)
			{
				// ToDictionary throws on a repeated symbol in the input, before any symbol is
				// changed.
				AffectIndependentSymbols (symbols.ToDictionary (symbol => symbol, symbol => true));
			}

			public void RemoveIndependentSymbols (IEnumerable<string> symbols)
			{
				AffectIndependentSymbols (symbols.ToDictionary (symbol => symbol, symbol => false));
			}

			/// <summary>
			/// Adds or removes one symbol without creating duplicates and without saving; the
			/// single and bulk wrappers call Save afterwards.
			/// </summary>
			public void AffectIndependentSymbol (string symbol, bool isActive) {
				if (isActive && !_independentSymbols.Contains (symbol))
					_independentSymbols.Add (symbol);
				if (!isActive && _independentSymbols.Contains (symbol))
					_independentSymbols.Remove (symbol);
			}

			public void AffectIndependentSymbols (Dictionary<string, bool> symbols) {
				foreach (var pair in symbols) {
					AffectIndependentSymbol (pair.Key, pair.Value);
				}
				Save ();
			}

			public bool ContainsIndependentSymbol (string symbol) {
				return _independentSymbols.Contains (symbol);
			}

			public void SetDependentSymbol (string key, string symbol) {
				// A null or empty symbol removes the key instead of storing an empty value.
				if(string.IsNullOrEmpty(symbol))
					RemoveDependentSymbol(key);
				else
					_dependentSymbols [key] = symbol;
				Save ();
			}

			public void RemoveDependentSymbol (string key) {
				_dependentSymbols.Remove (key);
				Save ();
			}

			public string GetDependentSymbol (string key) {
				if (_dependentSymbols.ContainsKey (key))
					return _dependentSymbols [key];
				
				// A missing key gives an empty string, not null.
				return String.Empty;
			}
			#endregion public methods
		}
	}
