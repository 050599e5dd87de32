/*
 * Stand-in for the TidyTileMapper asset's AssetPool: copies of templates taken with Instantiate
 * are handed back with Destroy and kept (inactive) for reuse while pooling is on; with expiry on,
 * UpdatePool destroys copies left idle for the expiry time. ClearPools destroys every idle copy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DopplerInteractive.TidyTileMapper.Utilities {
	public static class AssetPool {
		class IdleCopy {
			public GameObject copy;
			public float idleTime;
		}
		
		static bool pooling;
		static float expiryTime = -1f;
		static Dictionary<GameObject, GameObject> templateOf = new Dictionary<GameObject, GameObject>();
		static Dictionary<GameObject, List<IdleCopy>> pools = new Dictionary<GameObject, List<IdleCopy>>();
		
		public static void EnablePooling(){
			pooling = true;
		}
		
		public static void EnableAssetExpiry(float expiryTime){
			AssetPool.expiryTime = expiryTime;
		}
		
		public static GameObject Instantiate(GameObject template){
			List<IdleCopy> pool;
			GameObject copy;
			if(pools.TryGetValue(template, out pool) && pool.Count > 0){
				copy = pool[pool.Count - 1].copy;
				pool.RemoveAt(pool.Count - 1);
			}else{
				copy = Object.Instantiate(template) as GameObject;
				templateOf[copy] = template;
			}
			copy.SetActive(true);
			return copy;
		}
		
		public static void Destroy(GameObject copy){
			GameObject template;
			if(!pooling || !templateOf.TryGetValue(copy, out template)){
				Object.Destroy(copy);
				return;
			}
			copy.SetActive(false);
			if(!pools.ContainsKey(template)){
				pools[template] = new List<IdleCopy>();
			}
			pools[template].Add(new IdleCopy {copy = copy});
		}
		
		public static void UpdatePool(float deltaTime){
			if(expiryTime < 0f){
				return;
			}
			foreach(List<IdleCopy> pool in pools.Values){
				foreach(IdleCopy idle in pool){
					idle.idleTime += deltaTime;
				}
				foreach(IdleCopy idle in pool.FindAll(i => i.idleTime >= expiryTime)){
					Expire(idle.copy);
				}
				pool.RemoveAll(i => i.idleTime >= expiryTime);
			}
		}
		
		public static void ClearPools(){
			foreach(List<IdleCopy> pool in pools.Values){
				foreach(IdleCopy idle in pool){
					Expire(idle.copy);
				}
			}
			pools.Clear();
		}
		
		static void Expire(GameObject copy){
			templateOf.Remove(copy);
			Object.Destroy(copy);
		}
	}
}
