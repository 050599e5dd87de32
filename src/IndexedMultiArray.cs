/*
 * Stores a width-by-height grid in one flat array. Out-of-range reads return the default value,
 * and out-of-range writes are ignored.
 */
using UnityEngine;

public class IndexedMultiArray<T>{
	int a_width;
	int a_height;
	T[] items;
	
	public int width{
		get{ return a_width; }
	}
	
	public int height{
		get{ return a_height; }
	}
	
	public IndexedMultiArray(int width, int height){
		a_width = width;
		a_height = height;
		items = new T[width*height];
	}
	
	public T GetItemAt(int x, int y){
		if(x < 0 || y < 0 || x >= width || y >= height){
			return default(T);
		}
		
		int index = GetIndexFor(x,y);
		if(index < items.Length){
			return items[index];
		}else{
			return default(T);
		}
	}
	
	public void SetItemAt(int x, int y, T item){
		if(x < 0 || y < 0 || x >= width || y >= height){
			return;
		}
		int index = GetIndexFor(x,y);
		items[index] = item;
	}
	
	int GetIndexFor(int x, int y){
		// Row-major, so in a 4-wide grid the cell (1,2) is index 2*4+1=9.
		int index = y*width + x;
		return index;
	}
}
