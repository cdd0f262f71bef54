using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering;

#if UNITY_EDITOR
using UnityEditor;

#endif

[ExecuteInEditMode]
public class FakeBillboardBatchRenderer : MonoBehaviour
{

    [Serializable]
    public class InstancedMeshDescription
    {
        public MeshRenderer MeshRenderer;
        public Mesh Mesh;
        public Material[] Materials;
        public Bounds Bounds;
        [NonSerialized] public MaterialPropertyBlock MaterialPropertyBlock;
        public List<Matrix4x4> Transforms = new List<Matrix4x4>();
        [NonSerialized] public List<Matrix4x4>[] Buffers = new[]
        {
            new List<Matrix4x4>(),
            new List<Matrix4x4>()
        };
    }

    public Transform Root;
    public List<InstancedMeshDescription> Meshes;

    private int processingBuffer;
    private Thread processingThread;

    private bool frameDataIsReady = true;
    private int currentFrame = -1;

    private int renderingBuffer = 1;

    private Vector3 cameraPosition = Vector3.zero;
    private Plane[] frustumPlanes = new Plane[6];

    // The value is :  0 - Fully contained inside the planes; 1 - Partially intersect the planes (needed if testIntersection is true); 2 - Fully outside the planes
    public enum TestPlanesResults
    {
        Inside,
        Intersect,
        Outside,
    };

    public static TestPlanesResults TestPlanesAABBInternalFast(Plane[] planes, ref Bounds bounds)
    {
        Vector3 min = bounds.min, max = bounds.max;
        return TestPlanesAABBInternalFast(planes, ref min, ref max);
    }

    // Fast version of TestPlanesAABB. Does not test if the AABB is inside the frustum, only of it intersects it or not
    public static TestPlanesResults TestPlanesAABBInternalFast(Plane[] planes, ref Vector3 boundsMin, ref Vector3 boundsMax, bool testIntersection = false)
    {
        var result = TestPlanesResults.Inside;
        for (int i = 0; i < planes.Length; i++)
        {
            var normal = planes[i].normal;
            var distance = planes[i].distance;

            Vector3 positiveVertex;
            Vector3 negativeVertex;

            if (normal.x < 0)
            {
                positiveVertex.x = boundsMin.x;
                negativeVertex.x = boundsMax.x;
            }
            else
            {
                positiveVertex.x = boundsMax.x;
                negativeVertex.x = boundsMin.x;
            }

            if (normal.y < 0)
            {
                positiveVertex.y = boundsMin.y;
                negativeVertex.y = boundsMax.y;
            }
            else
            {
                positiveVertex.y = boundsMax.y;
                negativeVertex.y = boundsMin.y;
            }

            if (normal.z < 0)
            {
                positiveVertex.z = boundsMin.z;
                negativeVertex.z = boundsMax.z;
            }
            else
            {
                positiveVertex.z = boundsMax.z;
                negativeVertex.z = boundsMin.z;
            }

            var a = normal.x * positiveVertex.x + normal.y * positiveVertex.y + normal.z * positiveVertex.z;
            if (a + distance < 0)
            {
                return TestPlanesResults.Outside;
            }

            if (testIntersection)
            {
                var b = normal.x * negativeVertex.x + normal.y * negativeVertex.y + normal.z * negativeVertex.z;
                if (b + distance <= 0)
                {
                    result = TestPlanesResults.Intersect;
                }
            }
        }
        return result;
    }

    private void OnEnable()
    {
        processingThread = new Thread(_ =>
        {
            var previousFrameIndex = -1;
            while (processingThread == Thread.CurrentThread)
            {
                if (previousFrameIndex == currentFrame)
                {
                    Thread.Sleep(0);
                    continue;
                }
                previousFrameIndex = currentFrame;
                frameDataIsReady = false;
                foreach (var m in Meshes)
                {
                    var buffer = m.Buffers[processingBuffer];
                    buffer.Clear();
                    foreach (var matrix in m.Transforms)
                    {
                        var pos = new Vector3(
                            matrix.m03, 
                            matrix.m13, 
                            matrix.m23
                            );
                        var scale = matrix.lossyScale;
                        var bounds = m.Bounds;
                        bounds.center = pos;
                        bounds.size = scale * Vector3Extensions.BiggestAbsValue(bounds.size);
                        if (TestPlanesAABBInternalFast(frustumPlanes, ref bounds) != TestPlanesResults.Outside)
                        {
                            var resultMatrix = Matrix4x4.TRS(pos
                                , Quaternion.LookRotation((cameraPosition - pos).normalized)
                                , scale
                                );
                            buffer.Add(resultMatrix);
                        }
                    }
                }
                frameDataIsReady = true;
            }
        });
        processingThread.Priority = System.Threading.ThreadPriority.BelowNormal;
        processingThread.Start();
    }

    private void OnDisable()
    {
        // Thread.Abort is not supported on this runtime: a worker ends once it is no longer processingThread.
        processingThread = null;
    }

    private void Update()
    {
        var cameraMain = MainCameraAccessor.CameraMain;
        if (cameraMain == null)
        {
            return;
        }
        
        if (frameDataIsReady)
        {
            cameraPosition = MainCameraAccessor.CameraMainTransform.position;
            for (int i = 0; i < 6; i++)
            {
                ref var p = ref frustumPlanes[i];
                p = MainCameraAccessor.FrustumPlanes[i];
            }

            if (processingBuffer == 0)
            {
                processingBuffer = 1;
                renderingBuffer = 0;
            }
            else
            {
                processingBuffer = 0;
                renderingBuffer = 1;
            }
            frameDataIsReady = false;
            currentFrame++;
        }

        foreach (var m in Meshes)
        {
            var buffer = m.Buffers[renderingBuffer];
            if (buffer.Count > 0)
            {
                if (m.MaterialPropertyBlock == null)
                {
                    m.MaterialPropertyBlock = new MaterialPropertyBlock();
                    m.MeshRenderer.GetPropertyBlock(m.MaterialPropertyBlock);
                }
                for (var i = 0; i < m.Materials.Length; i++)
                {
                    Graphics.DrawMeshInstanced(m.Mesh, i, m.Materials[i], buffer, m.MaterialPropertyBlock, ShadowCastingMode.Off, false, 0, cameraMain);
                }
            }
        }

        
    }
}
