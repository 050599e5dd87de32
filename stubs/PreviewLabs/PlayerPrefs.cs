/*
 * Stand-in for PreviewLabs' PlayerPrefs: a key store kept in one file, PreviewLabs.json in the
 * application's data folder, written through on every change. Initialize reads the file and
 * answers through its callbacks (onFailedToInitialize with the reason when it can't be read).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PreviewLabs {
	public static class PlayerPrefs {
		static Dictionary<string, string> entries;
		static string loadedPath;
		static string loadError;
		
		static string FilePath {
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PreviewLabs.json"); }
		}
		
		static Dictionary<string, string> Entries {
			get {
				if(entries == null || loadedPath != FilePath){
					Load();
				}
				return entries;
			}
		}
		
		static void Load(){
			loadedPath = FilePath;
			loadError = null;
			entries = new Dictionary<string, string>();
			try{
				if(File.Exists(loadedPath)){
					entries = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedPath));
				}
			}catch(Exception e){
				loadError = e.Message;
			}
		}
		
		public static void Initialize(OnEventCompleted onInitialized, OnEventCompleted onTimeout, OnRequestCompleted onFailedToInitialize){
			Load();
			if(loadError != null){
				onFailedToInitialize(loadError);
			}else{
				onInitialized();
			}
		}
		
		public static bool HasKey(string key){
			return Entries.ContainsKey(key);
		}
		
		public static string GetString(string key){
			string value;
			Entries.TryGetValue(key, out value);
			return value;
		}
		
		public static void SetString(string key, string value){
			Entries[key] = value;
			Flush();
		}
		
		public static void DeleteKey(string key){
			if(Entries.Remove(key)){
				Flush();
			}
		}
		
		public static void DeleteAll(){
			Entries.Clear();
			Flush();
		}
		
		static void Flush(){
			File.WriteAllText(loadedPath, JsonSerializer.Serialize(entries));
		}
	}
}
