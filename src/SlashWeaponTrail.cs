using UnityEngine;
using System;

/// <summary>
/// 무기 트레일 효과를 연출하기 위한 클래스  
/// </summary>
public class SlashWeaponTrail : MonoBehaviour
{
	public bool				use;
	
	[HideInInspector]
	public bool				emit			= false;			//트레일 생성 여부
	
	public bool				flat			= false;			//바닥으로 제한할 건지에 대한 여부, true이면 바닥으로 제한
	
	public Transform		trailBase;							//트레일 출력 시작 위치 Empty Object의 자식 객체로 지정됨
	public Transform		trailTip;							//트레일 출력 끝 위치 Empty Object의 자식 객체로 지정됨
	
	public MeshFilter		mf;
	
	public MeshRenderer		mr;
	
	public float			lifeTime		= 0.25f;			//트레일의 생존시간(기본 값 0.25f)
	
	public Color			trailColor;
	
	public float			minVertexDistance	= 0.1f;
	
	public float			maxVertexDistance	= 10.0f;				//Tip 위치의 정점간의 최대 거리 (기본 값 10.0f)
	
	public float			maxAngle			= 3.0f;					//트레일을 출력할 최대 각도
	
	public PlayerController	pc;
	
	private Mesh			mesh;

	private float			minVertexDistanceSqr;					// 제곱근을 사용 하지 않기 위해서 distance의 제곱 값 

	private float			maxVertexDistanceSqr;					// distance의 제곱 값 

	private	int				sizeS = 5;								// Point 배열의 크기 (Small), 5
	private int				sizeM = 10;								// Point 배열의 크기 (Medium), 10
	private	int				sizeL = 15;								// Point 배열의 크기 (Large), 15
	
	private CycledQueue		points;									// 점들을 저장하는 원형 큐 
	
	private bool			newTrail;								// 새로운 트레일을 생성할 것인지에 대한 여부

	private	Vector3			lastPosition;							//이전 위치
	
	private Vector2			flatHeight;
	
	private Point[]			pointsS;								// Point의 위치 배열
	private Vector3[]		newVertexS;								// Point 배열 복사본, Vector3 사용 
	private Vector2[]		newUVS;									// UV 값
	private int[]			newTriangleS;
	private Color[]			newColorsS;								// Color값
	
	private Point[]			pointsM;								// Point의 위치 배열
	private Vector3[]		newVertexM;								// Point 배열 복사본, Vector3 사용 
	private Vector2[]		newUVM;									// UV 값
	private int[]			newTriangleM;
	private Color[]			newColorsM;								// Color값
	
	private Point[]			pointsL;								// Point의 위치 배열
	private Vector3[]		newVertexL;								// Point 배열 복사본, Vector3 사용 
	private Vector2[]		newUVL;									// UV 값
	private int[]			newTriangleL;
	private Color[]			newColorsL;								// Color값

	/// <summary>
	/// Unity에서 제공하는 콜백 함수, MonoBehaviour의 상태가 동작할 때 최초로 한 번만 호출된다.
	/// </summary>
	//처음 load 된 경우
	private void Start()
	{
		points = new CycledQueue(sizeL);
		
		//새 mesh를 만들어 MeshFilter에 지정
		mesh = mf.mesh = new Mesh();
		
		minVertexDistanceSqr = minVertexDistance * minVertexDistance;
		
		maxVertexDistanceSqr = maxVertexDistance * maxVertexDistance;
		
		lastPosition			= transform.position;
		
		if(pc)
		{
			trailBase.position   = transform.position + transform.forward * 0.6f;
			
			if(pc.meleeType == MeleeType.Princk)
				trailBase.position   = transform.position - transform.forward * 2.0f;
			
			if(pc.meleeType == MeleeType.Slash || pc.meleeType == MeleeType.SlashDouble)
			{
				if(pc.meleeLength >= 4.0f)
					trailTip.position    = trailBase.position + transform.forward * pc.meleeLength * 0.7f;
				else
					trailTip.position    = trailBase.position + transform.forward * pc.meleeLength * 0.5f;
			}
			else if(pc.meleeType == MeleeType.Princk)
			{
				trailTip.position    = trailBase.position + transform.forward * pc.meleeLength * 1.3f;
			}
			else
			{
				trailTip.position    = trailBase.position + transform.forward * pc.meleeLength * 0.5f;	
			}
			
			trailColor = pc.meleeTrailColor;
		}
		
		// 배열 초기화 
		pointsS					= new Point[sizeS];
		newVertexS				= new Vector3[sizeS * 2];
		newUVS					= new Vector2[sizeS * 2];
		newTriangleS			= new int[(sizeS - 1) * 6];
		newColorsS				= new Color[sizeS * 2];
		
		//Medium의 경우
		pointsM					= new Point[sizeM];
		newVertexM				= new Vector3[sizeM * 2];
		newUVM					= new Vector2[sizeM * 2];
		newTriangleM			= new int[(sizeM - 1) * 6];
		newColorsM				= new Color[sizeM * 2];
		
		//Large의 경우
		pointsL					= new Point[sizeL];
		newVertexL				= new Vector3[sizeL * 2];
		newUVL					= new Vector2[sizeL * 2];
		newTriangleL			= new int[(sizeL - 1) * 6];
		newColorsL				= new Color[sizeL * 2];
		
		//새로이 trail을 생성한다.
		newTrail = true;
	}
	
	/// <summary>
	/// Unity에서 제공하는 콜백 함수, Update() 함수로 인한 모든 연산이 마무리된 후 lastUpdate 시점에 호출된다.
	/// </summary>
	private void LateUpdate()
	{
		//use가 들어오지 않는 상황이거나 Effect를 킬 수 있는 상태가 아닌 경우 
		if( use == false || !GlobalManager.useEffects )
		{
			return;
		}
		//emit이 아니고 point의 갯수가 0일때 return
		if(!emit && points.Count == 0)
		{
			return;
		}
		//Player에서 emit이 false이지만 points의 갯수가 0이 아닌경우 새로 Trail을 생성한다.
		else if(!emit && points.Count != 0)
		{
			newTrail = true;
		}
		//새로운 trail일 경우 초기화함
		else if(emit && newTrail)
		{ 
			points.Clear();
			newTrail = false;
		}
		
		float			sqrMagnitude = (lastPosition - transform.position).sqrMagnitude;//이전 위치에서 새로운 위치 차이 distance;
		
		if(emit && sqrMagnitude > minVertexDistanceSqr)
		{
			// 위치를 3곳 체크하여 거리나 각을 조절해 가면서 Point를 찍어나간다 
			// 위치가 바뀌는 경우 Point를 새로 찍어주는 역할을 한다 
			bool		makeNewPoint	 = false;
			
			if(points.Count < 3)
			{
				makeNewPoint = true;
			}
			else
			{
				Vector3		left  = points.GetAt(points.Count - 2).tipPosition  - points.GetAt(points.Count - 3).tipPosition;
				Vector3		right = points.GetAt(points.Count - 1).tipPosition - points.GetAt(points.Count - 2).tipPosition;
				
				if(Vector3.Angle(left, right) > maxAngle || sqrMagnitude > maxVertexDistanceSqr)					
				{
					makeNewPoint = true;
				}
			}
			
			// 새로운 트레일의 로직 
			if(makeNewPoint)
			{
				Point	p					= new Point();
				
				p.basePosition				= trailBase.position;
				
				p.tipPosition				= trailTip.position;
				
				p.createdTime				= Time.time;
				
				points.Push_back(p);
				
				lastPosition				= transform.position;
			}
			else
			{
				//기존의 trail을 연장해준다.
				Point	p					= points.GetTail();
				
				p.basePosition				= trailBase.position;
				
				p.tipPosition				= trailTip.position;
			}
		}
		//emit, point가 하나 이상일때
		else if(emit && points.Count > 0)
		{
			Point		p					= points.GetTail();
			
			p.basePosition					= trailBase.position;
			
			p.tipPosition					= trailTip.position;
		}
		
		RemoveOldPoints();
		
		if(points.Count == 0)
		{
			mesh.Clear();
		}	
		
		//point의 갯수가 1보다 클때
		if(points.Count > 1)
		{
			Point[]		realPoints = null;
			//Vertex
			Vector3[]	newVertex				= null;
			//UV 좌표
			Vector2[]	newUV					= null;
			//삼각형 노드 번호
			int[]		newTriangle				= null;
			Color[]		newColors				= null;
			
			//실제로 만들어줄 Point의 갯수에 따라 배열을 셋팅
			realPoints = Interpolation(points);
			
			//Point가 없는 경우
			if(realPoints == null)
			{
				mesh.Clear();
				
				return;
			}
			
			//Point 갯수가 Small인 경우
			if(realPoints.Length == sizeS)
			{
				newVertex			= newVertexS;
				newUV				= newUVS;
				newTriangle			= newTriangleS;
				newColors			= newColorsS;
			}
			//갯수가 Medium인 경우
			else if(realPoints.Length == sizeM)
			{
				newVertex			= newVertexM;
				newUV				= newUVM;
				newTriangle			= newTriangleM;
				newColors			= newColorsM;
			}
			//갯수가 Large인 경우
			else if(realPoints.Length == sizeL)
			{
				newVertex			= newVertexL;
				newUV				= newUVL;
				newTriangle			= newTriangleL;
				newColors			= newColorsL;
			}
			
			if(emit && flat)
			{
				flatHeight.x		= trailBase.position.y;
				flatHeight.y		= trailTip.position.y;
			}
			
			//연결해준 Point의 갯수만큼 루프
			//불러온 Realpoint를 한번 씩 돌면서 Vertex, UV, Triangle, Colors를 설정한다.
			for(int i = 0; i < realPoints.Length; i++)
			{
				Point			p = realPoints[i];
				
				newVertex[i * 2]		= p.basePosition;
				
				newVertex[i * 2 + 1]	= p.tipPosition;
				
				if(flat)
				{
					newVertex[i * 2].y		= flatHeight.x;
					
					newVertex[i * 2 + 1].y	= flatHeight.y;
				}
				
				float		u			= (float)i / (float)(realPoints.Length);
				
				newUV[i * 2]			= new Vector2(u, 0);
				
				newUV[i * 2 + 1]		= new Vector2(u, 1);
				
				float		a			= (Time.time - p.createdTime) / lifeTime;
				
				newColors[i * 2]		= newColors[i * 2 + 1] = Color.Lerp(trailColor, Color.clear, a);
								
				if(i > 0)
				{
					newTriangle[(i - 1) * 6]		= (i - 1) * 2;
					
					newTriangle[(i - 1) * 6 + 1]	= (i - 1) * 2 + 1;
					
					newTriangle[(i - 1) * 6 + 2]	= i * 2;
					
					newTriangle[(i - 1) * 6 + 3]	= (i - 1) * 2 + 1;
					
					newTriangle[(i - 1) * 6 + 4]	= i * 2;
					
					newTriangle[(i - 1) * 6 + 5]	= i * 2 + 1;
				}
			}
			
			//만들어진 mesh 레이아웃 셋팅
			mesh.Clear();
			mesh.vertices		= newVertex;
			mesh.triangles		= newTriangle;
			mesh.colors			= newColors;
			mesh.uv				= newUV;
		}
	}


	/**
	 * Trail을 초기화한다.
	 * description:
	 * 	무기 교체(Change Weapon)시 색깔을 설정하기 위한 함수
	*/
	public void TrailReset()
	{
		trailBase.position		= transform.position + transform.forward * 0.6f;

		if(pc.meleeType == MeleeType.Princk)
			trailBase.position		= transform.position - transform.forward * 2.0f;

		if(pc.meleeType == MeleeType.Slash || pc.meleeType == MeleeType.SlashDouble)
		{
			if(pc.meleeLength >= 4.0f)
				trailTip.position		= trailBase.position + transform.forward * pc.meleeLength * 0.7f;
			else
				trailTip.position		= trailBase.position + transform.forward * pc.meleeLength * 0.5f;
		}
		else if(pc.meleeType == MeleeType.Princk)
		{
			trailTip.position		= trailBase.position + transform.forward * pc.meleeLength * 1.3f;
		}
		else
		{
			trailTip.position		= trailBase.position + transform.forward * pc.meleeLength * 0.5f;
		}
		
		trailColor				= pc.meleeTrailColor;
	}

	private Point[] Interpolation(CycledQueue realPoints)
	{
		Point[]	points		= null;
		
		if(realPoints.Count < 2)
		{
			return points;
		}
		//원 Point가 5개 이하일때 (Small)
		if(realPoints.Count <= sizeS)
		{
			points	= pointsS;
		}
		//원 Point가 10개 이하일때 (Medium)
		else if(realPoints.Count <= sizeM)
		{
			points	= pointsM;
		}
		//원 Point가 10개보다 많을 때 (Large)
		else
		{
			points	= pointsL;
		}
		
		if(realPoints.Count == 2)
		{
			points[0]					= realPoints.GetAt(0);
			
			points[4]					= realPoints.GetTail();
			
			//1번 Point, 첫점과 끝점을 선형 보간
			points[1]					= new Point();
			
			points[1].basePosition		= Vector3.Lerp(points[0].basePosition, points[4].basePosition, 0.25f);
			
			points[1].tipPosition		= Vector3.Lerp(points[0].tipPosition, points[4].tipPosition, 0.25f);
			
			points[1].createdTime		= Mathf.Lerp(points[0].createdTime, points[4].createdTime, 0.25f);
			
			//2번 Point, 첫점과 끝점을 선형 보간
			points[2]					= new Point();
			
			points[2].basePosition		= Vector3.Lerp(points[0].basePosition, points[4].basePosition, 0.5f);
			
			points[2].tipPosition		= Vector3.Lerp(points[0].tipPosition, points[4].tipPosition, 0.5f);
			
			points[2].createdTime		= Mathf.Lerp(points[0].createdTime, points[4].createdTime, 0.5f);
			
			//3번 Point, 첫점과 끝점을 선형 보간					
			points[3]					= new Point();
			
			points[3].basePosition		= Vector3.Lerp(points[0].basePosition, points[4].basePosition, 0.75f);
			
			points[3].tipPosition		= Vector3.Lerp(points[0].tipPosition, points[4].tipPosition, 0.75f);
			
			points[3].createdTime		= Mathf.Lerp(points[0].createdTime, points[4].createdTime, 0.75f);
		}
		else
		{
			int		emptyPoint = points.Length - realPoints.Count;
			
			int		resultIndex = 0;
			
			for(int i = 0; i < realPoints.Count; i++)
			{
				points[resultIndex] = realPoints.GetAt(i);
				
				resultIndex++;
				
				if(emptyPoint > 0)
				{
					points[resultIndex]					= new Point();
					
					Point	nextPoint					= realPoints.GetAt(i + 1);
					
					points[resultIndex].basePosition	= Vector3.Lerp(points[resultIndex - 1].basePosition, nextPoint.basePosition, 0.5f);
					
					points[resultIndex].tipPosition		= Vector3.Lerp(points[resultIndex - 1].tipPosition, nextPoint.tipPosition, 0.5f);
					
					points[resultIndex].createdTime		= Mathf.Lerp(points[resultIndex - 1].createdTime, nextPoint.createdTime, 0.5f);
					
					resultIndex++;
					
					emptyPoint -= 1;
				}
			}
		}
		return points;
	}
	
	/**
	 * lifeTime이 지난 point를 Remove한다.
	 * description:
	 * 	Trail을 길게 연장하더라도 UV mapping 설정도 순간적으로 일어나게 하여 말려들어가는 것 없이
	 * 연장하는 것 처럼 보이게 한다.
	 * 한 point당 0.25초의 lifeTime이 흐른다.
	*/
	private void RemoveOldPoints()
	{
		while(points.Count > 0)	
		{
			//0.25초가 넘어감
			//원형 큐의 첫번째 Point를
			if(Time.time - points.GetAt(0).createdTime > lifeTime)
			{
				points.Remove_head();
			}
			else
			{
				break;
			}			
		}
	}
}
