using UnityEngine;
using System.Collections;
using System;

/**
 * Weapon Trail의 위치를 원형 Queue 형식으로 관리 하는 클래스
*/
public class CycledQueue
{
	public	int				maxSize;	// 큐 사이즈 
	
	private	int				_size;		// 현재 큐 사이즈
	
	private	int				head;		// [입력 받은 순서] 배열 번호 
	
	private	int				tail;		// [입력 받은 반대 순서] 배열 번호

	private Point[]			pointQueue; // Weapon Trail의 정보를 가지고 있는 배열
	
	public CycledQueue(int size)
	{
		pointQueue			= new Point[size];
		
		maxSize				= size;
		
		head = tail = _size = 0;
	}
	
	public int Count
	{
		get { return _size; }
	}
	
	public void Push_back(Point p)
	{
		while(_size >= maxSize)
		{
			Remove_head();
		}
		
		pointQueue[tail] = p;
		
		_size++;
		
		//순서를 나타냄
		tail++;
		
		if(tail >= maxSize)
		{
			tail %= maxSize;
		}
	}
	
	public void Remove_head()
	{
		if(_size == 0)
		{
			throw new Exception("EMPTY QUEUE");
		}
		
		head++;
		
		if(head >= maxSize)
		{
			head %= maxSize;
		}
		
		_size--;
	}
	
	public Point GetAt(int offset)
	{
		if(_size == 0)
		{
			return new Point() { createdTime = -1.0f };
		}
		
		offset = head + offset;
		
		if(offset >= maxSize)
		{
			offset %= maxSize;
		}
		
		return pointQueue[offset];
	}
	
	public Point GetTail()
	{
		if(_size == 0)
		{
			return new Point() { createdTime = -1.0f };
		}
		
		//tail이 0이면 마지막 입력은 배열의 끝에 있음
		if(tail == 0)
		{
			return pointQueue[maxSize - 1];
		}
		
		return pointQueue[tail - 1];
	}
	
	public void Clear()
	{
		head = tail = _size = 0;
	}
}
