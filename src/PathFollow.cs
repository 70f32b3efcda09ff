/*
 * Moves the attached camera along a closed path read from a mesh, in which each pair of vertices
 * gives one path point at its midpoint. Awake turns the mesh into world-space points, averaged
 * normals and the midpoints between neighbours. It also parses optional per-point rotation and
 * zoom strings and sets count just before the start point. The Start coroutine advances t each
 * frame along a quadratic Bezier segment that runs between two midpoints and bends toward the path
 * point between them. When t passes 1, GetNextPoint steps count, CheckPoints wraps it at the ends,
 * and ComputePoints loads the next segment, while an optional recorder object receives per-point
 * rotation and zoom values and an EndRecording call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Camera-Control/Path Follow")]
public class PathFollow : MonoBehaviour
{
    /// <summary>
    /// Must carry a MeshFilter whose vertex pairs (2k, 2k+1) each give one path point.
    /// </summary>
    public GameObject path;
    public float moveSpeed = 0.5f;
    public Direction direction = Direction.Forward;
    public bool movementOnly;
    public bool loop;
    /// <summary>
    /// Keeps the Start loop running; it is cleared by a wrap in CheckPoints when not looping, by
    /// the end-point check and by ease-out finishing.
    /// </summary>
    bool doLoop;
    public int startpoint = 0;
    /// <summary>
    /// Clamped into 0..pointcount-1 in Awake; Start turns it into the stopping index myendpoint.
    /// </summary>
    public int endpoint = 3;
    public bool easeIn;
    public bool easeOut;
    public Transform objectToTrack;
    /// <summary>
    /// Space-separated Euler triples, one per path point, so exactly pointcount*3 entries are
    /// needed; two points could use "0 90 0 0 45 0".
    /// </summary>
    public string rotationData;
    public string zoomData;
    /// <summary>
    /// currentPoint and bezPoint are the current segment's ends and nextPoint its control point;
    /// nextnextPoint and nextBezPoint describe the following segment, which serves as the
    /// look-ahead target.
    /// </summary>
    Vector3 currentPoint;
    Vector3 nextPoint;
    Vector3 nextnextPoint;
    Vector3 bezPoint;
    Vector3 nextBezPoint;
    Vector3 currentNormal;
    Vector3 nextNormal;
    Vector3 bezNormal;
    Vector3 currentRotation;
    Vector3 nextRotation;
    Vector3 bezRotation;
    /// <summary>
    /// pathPoint holds each vertex pair's world-space midpoint, and pathBezierPoint holds the
    /// midpoint between each point and its neighbour in the travel direction, so consecutive
    /// segments meet at those midpoints.
    /// </summary>
    Vector3[] pathPoint;
    Vector3[] pathBezierPoint;
    Vector3[] pathNormal;
    Vector3[] pathBezierNormal;
    public Vector3[] pathRotation;
    public Vector3[] pathBezierRotation;
    public float[] pathZoom;
    float nextZoom;
    /// <summary>
    /// +1 for Forward, -1 for Backward, set in Awake from direction.
    /// </summary>
    public int dir = 1;
    public int pointcount;
    public bool extraRotation;
    public bool extraZoom;
    Quaternion originalRotation;
    /// <summary>
    /// Index of the segment being travelled; Awake leaves it one step before the start so that its
    /// closing GetNextPoint lands on the start.
    /// </summary>
    public int count;
    public float t = 0;
    object mScript = null;
    bool recorder;

    public void Awake()
    {
        // Used in movementOnly mode, where each frame resets to this rotation so only the position
        // follows the path.
        originalRotation = transform.rotation;
        
        recorder = false;
        if (RuntimeServices.ToBool(mScript) && RuntimeServices.ToBool(RuntimeServices.GetProperty(mScript, "enabled")))
            recorder = true;
        
        Mesh pathMesh = ((MeshFilter)path.GetComponent(typeof(MeshFilter))).sharedMesh;
        // Two vertices per point, so a 20-vertex mesh gives 10 points; integer division drops an
        // odd last vertex.
        pointcount = pathMesh.vertexCount/2;
        Vector3[] pathMeshVertices = pathMesh.vertices;
        Vector3[] pathMeshNormals = pathMesh.normals;
        pathPoint = new Vector3[pointcount];
        
                
        // Mesh data is in the path object's local space, so points go through MultiplyPoint3x4 and
        // normals through MultiplyVector, which ignores translation.
        Matrix4x4 localToWorld = path.transform.localToWorldMatrix;
        
        for ( int i = 0 ; i < ( pointcount * 2) ; i += 2 )
        {
            pathPoint[i/2] = localToWorld.MultiplyPoint3x4(Vector3.Lerp (pathMeshVertices[i], pathMeshVertices[i+1], 0.5F));
        }

        if (!movementOnly)
        {
            pathNormal = new Vector3[pointcount];
            // Each pair's normals are averaged and renormalised, because the mean of two unit
            // vectors can be shorter than 1.
            for ( int i = 0 ; i < ( pointcount * 2) ; i += 2 )
                pathNormal[i/2] = localToWorld.MultiplyVector(Vector3.Lerp (pathMeshNormals[i], pathMeshNormals[i+1], 0.5F)).normalized;
        }

        if (rotationData != string.Empty)
        {
            extraRotation = true;
            string[] rots = rotationData.Split(' ');
            // On a count mismatch, extra rotation is turned off rather than indexing with the
            // wrong count; Split(' ') treats each single space as a separator, so doubled spaces
            // add empty entries.
            if (rots.Length != pointcount*3)
            {
                print("Rotation data has an incorrect number of entries!");
                extraRotation = false;
            } else {
                pathRotation = new Vector3[pointcount];
                for ( int i = 0 ; i < pointcount ; i++ )
                {
                    pathRotation[i] = new Vector3(UnityBuiltins.parseFloat(rots[i*3]), UnityBuiltins.parseFloat(rots[i*3+1]), UnityBuiltins.parseFloat(rots[i*3+2]));
                }
                pathBezierRotation = new Vector3[pointcount];
            }
        } else extraRotation = false;
        
        if (zoomData != string.Empty)
        {
            extraZoom = true;
            string[] zooms = zoomData.Split(' ');
            if (zooms.Length != pointcount)
            {
                print("Zoom data has an incorrect number of entries!");
                extraZoom = false;
            } else {
                pathZoom = new float[pointcount];
                for ( int i = 0 ; i < pointcount ; i++ )
                {
                    pathZoom[i] = UnityBuiltins.parseFloat(zooms[i]);
                }
            }
        } else extraZoom = false;

        pathBezierPoint = new Vector3[pointcount];
        if (!movementOnly)
            pathBezierNormal = new Vector3[pointcount];
            
        // Forward pairs point i with i+1, wrapping the last point to 0, and Backward pairs i with
        // i-1, wrapping 0 to pointcount-1, so pathBezierPoint[count] always lies on the side
        // facing the next point ComputePoints picks.
        if (direction == Direction.Forward)
        {
            for( int i = 0 ; i < pointcount ; i += 1)
            {
                pathBezierPoint[i] = Vector3.Lerp (pathPoint[i], pathPoint[(i+1 == pointcount) ? 0 : i+1], 0.5F);
                if (!movementOnly)
                    pathBezierNormal[i] = Vector3.Lerp (pathNormal[i], pathNormal[(i+1 == pointcount) ? 0 : i+1], 0.5F);
                if (extraRotation)
                    pathBezierRotation[i] = Vector3.Lerp (pathRotation[i], pathRotation[(i+1 == pointcount) ? 0 : i+1], 0.5F);
            }
        }
        else
        {
            for( int i = 0 ; i < pointcount ; i += 1)
            {
                pathBezierPoint[i] = Vector3.Lerp (pathPoint[i], pathPoint[(i-1 == -1) ? pointcount-1 : i-1], 0.5F);
                if (!movementOnly)
                    pathBezierNormal[i] = Vector3.Lerp (pathNormal[i], pathNormal[(i-1 == -1) ? pointcount-1 : i-1], 0.5F);
                if (extraRotation)
                    pathBezierRotation[i] = Vector3.Lerp (pathRotation[i], pathRotation[(i-1 == -1) ? pointcount-1 : i-1], 0.5F);
            }
        }
        
        // Sizes the recorder's rotation and zoom arrays to the path and seeds them from the parsed
        // data, or from the current field of view when no zoom data is valid.
        if (recorder)
        {
            RuntimeServices.SetProperty(mScript,"extraRotation",new Vector3[pointcount]);
            RuntimeServices.SetProperty(mScript,"zoom",new float[pointcount]);
            
             if (extraRotation) {
                for ( int i = 0 ; i < pointcount ; i++ )
                {
                    RuntimeServices.SetSlice(mScript,"extraRotation",new object[]{i,pathRotation[i]});
                }
             }
             
             // originalZoom and cameraZoom are both set in one chained assignment from the
             // camera's current field of view.
             RuntimeServices.SetProperty(mScript,"cameraZoom",RuntimeServices.SetProperty(mScript,"originalZoom",camera.fieldOfView));
             
             
             if (extraZoom) {
                for ( int i = 0 ; i < pointcount ; i++ )
                {
                    RuntimeServices.SetSlice(mScript,"zoom",new object[]{i,pathZoom[i]});
                }
             } else {
                for ( int i = 0 ; i < pointcount ; i++ )
                {
                    RuntimeServices.SetSlice(mScript,"zoom",new object[]{i,camera.fieldOfView});
                }
             }
        }
        
        // Forward starts at -1 and Backward at pointcount, so the step in GetNextPoint lands on 0
        // or pointcount-1 without wrapping; with startpoint 4 going forward, count becomes 3 and
        // then 4.
        dir = 1;
        count = -1;
        if (direction == Direction.Backward)
        {
            dir = -1;
            count = pointcount;
        }
        
        startpoint = Mathf.Clamp(startpoint, 0, pointcount-1);
        if (startpoint != 0)
            count = startpoint-dir;
            
        endpoint = Mathf.Clamp(endpoint, 0, pointcount-1);
        
        GetNextPoint();
    }

    public IEnumerator Start()
    {
        // Forward stops at pointcount-endpoint and Backward at endpoint itself; with pointcount 10
        // and endpoint 3, a forward run stops once count reaches 7.
        int myendpoint = pointcount - endpoint;
        if (dir == -1)
            myendpoint = endpoint;
        
        // Remembers the first segment, so ease-in applies only to it.
        int startedcount = count;
        
        bool slowdown = false;
        // Ease-out runs slowtime down from 1, where ease-in leaves it.
        float slowtime = easeIn ? 0 : 1;
        
        doLoop = true;
        t = 0;
        while (doLoop)
        {
            transform.position = GetBezierPoint(currentPoint, nextPoint, bezPoint, t);
            if (!movementOnly)
            {
                // Tilts up to the interpolated normal, then LookAt aims at the same t on the
                // following segment, passing the new up vector so the tilt is kept.
                transform.rotation = Quaternion.FromToRotation(Vector3.up, GetBezierPoint(currentNormal, nextNormal, bezNormal, t));
                transform.LookAt(GetBezierPoint(bezPoint, nextnextPoint, nextBezPoint, t), transform.TransformDirection(0, 1, 0));
            }
            else
                transform.rotation = originalRotation;
            
            // Tracking replaces the path heading but keeps the path position; any extra rotation
            // below is still added on top.
            if (objectToTrack)
                transform.LookAt(objectToTrack);
            
            if (extraRotation)
                transform.Rotate(GetBezierPoint(currentRotation, nextRotation, bezRotation, t));
            
            // Zoom is linear from this segment's start value to nextZoom, not Bezier.
            if (extraZoom)
                camera.fieldOfView = Mathf.Lerp(pathZoom[count], nextZoom, t);
            
            if (recorder)
                UnityRuntimeServices.Invoke(transform, "Rotate", new object[]{RuntimeServices.GetProperty(mScript,"xRotation"),
                                RuntimeServices.GetProperty(mScript,"yRotation"),
                                RuntimeServices.GetProperty(mScript,"zRotation")}, typeof(MonoBehaviour));
            
            // Waits one frame, so the advance below uses that frame's Time.deltaTime.
            yield return null;
            
            if (!loop)
            {
                // Ease-in and ease-out only apply to non-looping runs.
                if (easeIn && count == startedcount)
                    slowdown = true;
                    
                if (easeOut && count == myendpoint-dir)
                    slowdown = true;
            }
                
            // At moveSpeed 0.5, one segment takes two seconds.
            if (!slowdown)
                t += moveSpeed * Time.deltaTime;
            else
            {
                // On the start segment slowtime climbs from 0 at half speed, giving t = 1 -
                // cos(slowtime*pi/2), which starts with zero slope; slowtime 0.5 gives t of about
                // 0.29, and Lerp clamps t into 0..1.
                if (count == startedcount)
                {
                    slowtime += 0.5F*Time.deltaTime*moveSpeed;
                    t = 1-Mathf.Sin((1-slowtime)*Mathf.PI*0.5F);
                    t = Mathf.Lerp(0,1,t);
                } else {
                    // On the last segment slowtime falls, and after the Lerp t equals
                    // cos(slowtime*pi/2), which reaches 1 with zero slope as slowtime reaches 0.
                    slowtime -= 0.5F*Time.deltaTime*moveSpeed;
                    t = 1-Mathf.Sin((1-slowtime)*Mathf.PI*0.5F);
                    t = Mathf.Lerp(1,0,t);
                }
                
                // Leaving slowdown once the segment is done lets the next segment run at normal
                // speed.
                if (t >= 1)
                    slowdown = false;
                
                if (slowtime < 0)
                {
                    doLoop = false;
                    if (recorder)
                        UnityRuntimeServices.Invoke(mScript,"EndRecording",new object[0],typeof(MonoBehaviour));
                }
            }
            
            if (t >= 1)
            {
                // Keeps the overshoot, so t of 1.03 becomes 0.03 on the next segment.
                t %= 1;
                GetNextPoint();
            }
            
            // Checked after stepping, so the run stops as soon as count reaches the end index,
            // before that segment is drawn.
            if (!loop && count == myendpoint)
            {
               doLoop = false;
               if (recorder)
                    UnityRuntimeServices.Invoke(mScript,"EndRecording",new object[0],typeof(MonoBehaviour));
            }
            
        }
        yield return null;
        
    }

    /// <summary>
    /// Quadratic Bezier with p1 at t=0 and p3 at t=1, where p2 pulls the curve without being
    /// reached; t=0.5 gives 0.25*p1 + 0.5*p2 + 0.25*p3.
    /// </summary>
    public Vector3 GetBezierPoint( Vector3 p1, Vector3 p2, Vector3 p3, float t ) 
    {
       return new Vector3( p1.x*(1-t)*(1-t) + 2*p2.x*(1-t)*t + p3.x*t*t,
                   p1.y*(1-t)*(1-t) + 2*p2.y*(1-t)*t + p3.y*t*t,
                   p1.z*(1-t)*(1-t) + 2*p2.z*(1-t)*t + p3.z*t*t );
    } 

    /// <summary>
    /// count must be stepped and wrapped by CheckPoints before ComputePoints uses it to index the
    /// arrays.
    /// </summary>
    public void GetNextPoint()
    {
        count += dir;
        CheckPoints();
        ComputePoints();
    }

    /// <summary>
    /// Wraps count at either end of the arrays; a non-looping run stops there, so one full lap ends
    /// the path.
    /// </summary>
    public void CheckPoints()
    {
        if (count == pointcount)
        {
            count = 0;
            if (!loop)
                doLoop = false;
            if (recorder)
                UnityRuntimeServices.Invoke(mScript,"EndRecording",new object[0],typeof(MonoBehaviour));
        }

        if (count == -1)
        {
            count = pointcount-1;
            if ( !loop )
                doLoop = false;
            if (recorder)
                UnityRuntimeServices.Invoke(mScript,"EndRecording",new object[0],typeof(MonoBehaviour));
        }
    }

    public void ComputePoints()
    {
        // Indices step by dir and are wrapped by hand at the ends; with pointcount 5 going
        // forward, count 3 gives next 4 and nextnext 0, and count 4 gives 0 and 1.
        int next = count + 1*dir;
        int nextnext = count + 2*dir;

        if (count == pointcount-1 && dir == 1)
        {
           next = 0;
           nextnext = 1;
        }

        if (count == 0 && dir == -1)
        {
           next = pointcount-1;
           nextnext = pointcount-2;
        }

        if (count == pointcount-2 && dir == 1)
            nextnext = 0;
        
        if (count == 1 && dir == -1)
            nextnext = pointcount-1;
                
        // The segment runs from the midpoint before next, bends toward pathPoint[next] and ends at
        // the midpoint after it.
        currentPoint = pathBezierPoint[count];
        nextPoint = pathPoint[next];

        bezPoint = pathBezierPoint[next];
        nextnextPoint = pathPoint[nextnext];
        nextBezPoint = pathBezierPoint[nextnext];
        
        if (!movementOnly)
        {
            currentNormal = pathBezierNormal[count];
            nextNormal = pathNormal[next];
            bezNormal = pathBezierNormal[next];
        }
        
        if (extraRotation)
        {
            currentRotation = pathBezierRotation[count];
            nextRotation = pathRotation[next];
            bezRotation = pathBezierRotation[next];
        }
        
        if (extraZoom)
        {
            // Only the target is stored; Start reads the start value from pathZoom[count].
            nextZoom = pathZoom[next];
        }
        
        // Each time a segment loads, writes the recorder's current x/y/z rotation and cameraZoom
        // into that segment's slot.
        if (recorder)
        {
            RuntimeServices.SetSlice(mScript,"extraRotation",new object[]{count,new Vector3(RuntimeServices.UnboxSingle(RuntimeServices.GetProperty(mScript,"xRotation")),
                RuntimeServices.UnboxSingle(RuntimeServices.GetProperty(mScript,"yRotation")),
                RuntimeServices.UnboxSingle(RuntimeServices.GetProperty(mScript,"zRotation")))});
            RuntimeServices.SetSlice(mScript,"zoom",new object[]{count,RuntimeServices.GetProperty(mScript,"cameraZoom")});
        }
        
    }

    public void Main()
    {
    }
}
