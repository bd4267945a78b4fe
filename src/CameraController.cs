/*
 * Turns mouse and touch input on an orthographic camera into ground taps, horizontal scene panning
 * with inertia, and drag-and-drop of scene items, and keeps the camera between two boundary
 * markers. Each Update, unless the scene is paused or the pointer is over UI, UpdateGroundTap
 * raises OnTapGround on release, and UpdateSceneDrag refreshes the touch count and position and
 * chooses between panning and drag-and-drop using raycasts against the "RaycastCollider" layer.
 * ClampCamera runs after each pan step and again every frame while either boundary flag is set.
 * Panning, inertia and clamping share _panVelocity and the boundary flags. Shake, move and zoom
 * helpers animate the camera on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last CameraController to wake is the one other
    /// code reaches.
    /// </summary>
    public static CameraController instance;
    public float mouseSensitivity = 1;
    public Camera MainCamera;
    public EventSystem EventSystem;
    public Transform CameraClampLeft;
    public Transform CameraClampRight;

    /// <summary>
    /// Raised by UpdateGroundTap with the hit point when a release ends no pan or drag and the ray
    /// hits the ground layer.
    /// </summary>
    public UnityAction<CameraEvent> OnTapGround;
    /// <summary>
    /// Raised by ClampCamera only when the right marker is far enough inside the screen that the
    /// camera is snapped back, not during the gradual ease.
    /// </summary>
    public UnityAction OnCameraReachedRight;
    public UnityAction OnUpdateScenePan;

    /// <summary>
    /// Set from outside; when true, a drag moves a scene item through SceneController instead of
    /// panning, starts without the 0.2 threshold, and stops IsUsingUI from blocking input once it
    /// has begun.
    /// </summary>
    public bool dragAndDropSceneItem = false;

    public class CameraEvent
    {
        /// <summary>
        /// World-space point where the pointer's ray hit, or the infinity sentinel when it missed.
        /// </summary>
        public Vector3 point;
    }

    private Vector3 _initialCameraPosition;
    private float _initialZoom;
    private Vector3 _lastPosition;
    /// <summary>
    /// Ground point recorded when the touch count changes; a pan starts only once the current hit
    /// point is 0.2 world units or more from it.
    /// </summary>
    private Vector3 _tapRaycastStartPosition;
    private bool _isPanningScene = false;
    private bool _isDraggingSceneStarted = false;
    private int _previousTouchCount;
    private bool _touchCountChanged = false;
    private Vector2 _touchPosition;
    private bool _canDragScene = false;
    /// <summary>
    /// Pan anchor, set when the drag starts or the touch count changes and left unchanged during
    /// the pan, so each pan step is measured against it.
    /// </summary>
    private Vector3 _previousDragPoint;
    /// <summary>
    /// Units per second for the gradual boundary ease in ClampCamera; MoveCameraToMission lowers it
    /// to 1 and OnScenePan restores 10.
    /// </summary>
    private float _clampSpeed = 10f;
    private Vector3 _panVelocity = Vector3.zero;
    /// <summary>
    /// Margin in screen pixels kept between each boundary marker and the screen edge.
    /// </summary>
    private float _cameraClampPadding = 100f;

    /// <summary>
    /// While either flag is set, Update calls ClampCamera every frame instead of applying inertia.
    /// </summary>
    private bool _outOfLeftBoundary = false;
    private bool _outOfRightBoundary = false;
    private bool _groundTapIsUsingUI = false;
    /// <summary>
    /// Sentinel returned by _TryGetRaycastPosition when the ray hits nothing; UpdateGroundTap
    /// compares against it to skip misses.
    /// </summary>
    private Vector3 positiveInfinityVector = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
    void Awake()
    {
        instance = this;
        _initialCameraPosition = transform.position;
        _initialZoom = MainCamera.orthographicSize;
   }

    void Update()
    {
        if (SceneController.instance.isPaused)
        {
            return;
        }

        if(!IsUsingUI())
        {
            UpdateGroundTap();
            UpdateSceneDrag();
        }

        // Boundary correction takes priority; inertia runs only when neither flag is set and no
        // pan is in progress.
        if (_outOfLeftBoundary || _outOfRightBoundary)
        {
            ClampCamera();
        }
        else if(!_isPanningScene)
        {
            UpdatePanInertia();
        }
    }

    public bool IsUsingUI()
    {
        // Once an item drag is under way the UI check is skipped, so the drag continues while the
        // pointer passes over UI elements.
        if(dragAndDropSceneItem && _isDraggingSceneStarted)
        {
            return false;
        }

        // The parameterless call covers the mouse; the overload with 0 covers the touch with id 0.
        return (EventSystem.IsPointerOverGameObject() || EventSystem.IsPointerOverGameObject(0));
    }

    public void UpdateSceneDrag()
    {
        _RefreshTouchValues();
        // Three or more fingers are ignored entirely, leaving the drag state as it was.
        if(Input.touchCount > 2)
        {
            return;
        }

        if(_touchCountChanged)
        {
            _tapRaycastStartPosition = _TryGetRaycastPosition(_touchPosition);
        }

        if(_canDragScene)
        {
            Vector3 raycastPosition = _TryGetRaycastPosition(_touchPosition);
            if(_touchCountChanged)
            {
                var cameraEvent = new CameraEvent { point = raycastPosition };
                // Re-anchors on the new hit point so adding or lifting a finger does not shift the
                // camera by the distance between the old anchor and the new primary touch.
                OnChangeTouchCountSceneDrag(cameraEvent);
            }

            if(!_isDraggingSceneStarted && dragAndDropSceneItem)
            {
                _isDraggingSceneStarted = true;
            }
            else if (!_isDraggingSceneStarted && Vector3.Distance(_tapRaycastStartPosition, raycastPosition) >= 0.2f)
            {
                _isDraggingSceneStarted = true;
                _previousDragPoint = raycastPosition;
            }

            if(_isDraggingSceneStarted)
            {
                var dragEvent = new CameraEvent { point = raycastPosition };
                if(dragAndDropSceneItem)
                {
                    _previousDragPoint = raycastPosition;
                    OnDragAndDrop(dragEvent);
                }
                else
                {
                    _isPanningScene = true;
                    OnScenePan(dragEvent);
                }
            }
        }
        else
        {
            // On release, ends panning and reports the end of whichever drag mode was active;
            // drag-and-drop receives the last point recorded during the drag rather than a fresh
            // raycast.
            _isPanningScene = false;
            if(_isDraggingSceneStarted)
            {
                _isDraggingSceneStarted = false;
                if(dragAndDropSceneItem)
                {
                    var dragEvent = new CameraEvent { point = _previousDragPoint };
                    OnStopDragAndDrop(dragEvent);
                }
                else
                {
                    OnStopScenePan(null);
                }
            }
        }
    }

    Vector3 _TryGetRaycastPosition(Vector2 touch)
    {
        RaycastHit raycastHit;
        if(_TryGetRaycastHit(touch, out raycastHit))
        {
            return raycastHit.point;
        }

        return positiveInfinityVector;
    }

    bool _TryGetRaycastHit(Vector2 touch, out RaycastHit hit)
    {
        // Casts up to 1000 world units and only against colliders on the "RaycastCollider" layer.
        return Physics.Raycast(MainCamera.ScreenPointToRay(touch), out hit, 1000f, LayerMask.GetMask("RaycastCollider"));
    }

    void _RefreshTouchValues()
    {
        _touchCountChanged = false;

        int touches = 0;
        bool fromMouse = Input.touchCount == 0;
        // With no touches, a held or just-pressed left mouse button counts as a single touch, so
        // the mouse follows the same path as one finger.
        if(Input.touchCount == 0)
        {
            if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                touches = 1;
                fromMouse = true;
            }
            else
            {
                touches = 0;
            }
        }
        else if(Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            touches = 0;
        }
        else
        {
            touches = Input.touchCount;
        }

        // Only transitions to a non-zero count are marked, e.g. 0→1, 1→2 or 2→1; a drop to 0 shows
        // up instead as _canDragScene turning false.
        if(touches != _previousTouchCount && touches != 0)
        {
            _touchCountChanged = true;
        }

        if(fromMouse)
        {
            _touchPosition = Input.mousePosition;
        }
        else
        {
            _touchPosition = Input.GetTouch(0).position;
        }
        
        _canDragScene = touches > 0;

        _previousTouchCount = touches;
    }

    public void OnChangeTouchCountSceneDrag(CameraEvent evt)
    {
        _previousDragPoint = evt.point;
    }

    void OnScenePan(CameraEvent evt)
    {
        _clampSpeed = 10;

        // Delta is anchor minus current hit, keeping only x. Example: anchor x=5 and current hit
        // x=3 move the camera +2 on x, opposite to the pointer's 2-unit motion across the ground.
        Vector3 cameraDistance = _previousDragPoint - evt.point;
        cameraDistance.y = 0;
        cameraDistance.z = 0;
        // NaN arises when both points are the infinity sentinel, since infinity minus infinity is
        // NaN; the step is skipped rather than moving the camera there.
        if (float.IsNaN(cameraDistance.x))
        {
            Debug.LogError("camera jumped!");
            return;
        }

        MainCamera.transform.localPosition += cameraDistance;
        // The latest step becomes the per-frame velocity that UpdatePanInertia decays after
        // release.
        _panVelocity = cameraDistance;

        ClampCamera();

        if (OnUpdateScenePan != null)
            OnUpdateScenePan();

        if (GameOverlayWindowCtrl.instance != null)
            GameOverlayWindowCtrl.instance.OnUpdateScenePan();

        if (SceneController.instance != null)
            SceneController.instance.OnUpdateScenePan();

        // Clearing this ends a running shake loop on its next iteration, so panning cancels a
        // shake.
        isShaking = false;
    }

    public void OnDragAndDrop(CameraEvent evt)
    {
        if(SceneController.instance != null)
        {
            SceneController.instance.OnUpdateDragAndDrop(evt.point);
        }
    }

    public void OnStopDragAndDrop(CameraEvent evt)
    {
        if(SceneController.instance != null)
        {
            SceneController.instance.OnStopDragAndDrop(evt.point);
        }

    }

    void OnStopScenePan(CameraEvent evt)
    {
    }

    public void UpdatePanInertia()
    {
        // Speeds below 0.05 units per frame snap to zero so the decay finishes instead of
        // approaching zero indefinitely.
        if (_panVelocity.magnitude < 0.05f)
        {
            _panVelocity = Vector3.zero;
        }

        if (_panVelocity != Vector3.zero)
        {
            // Each frame keeps (1 − 2·deltaTime) of the velocity; at 60 fps that is about 0.967,
            // so a 1-unit step falls below 0.05 after roughly 90 frames.
            _panVelocity = Vector3.Lerp(_panVelocity, Vector3.zero, Time.deltaTime * 2);
            MainCamera.transform.localPosition += _panVelocity;
            ClampCamera();
        }
    }

    public void ClampCamera()
    {
        // With no stage loaded, nothing moves and no listener is notified.
        if(SceneController.instance.stage == null)
        {
            return;
        }

        // Orthographic size is half the view height, so size 5 on a 1000-pixel-high screen gives
        // 0.01 world units per pixel.
        float worldUnitsPerPixel = (2 * MainCamera.orthographicSize) / Screen.height;
        Vector3 screenPos = MainCamera.WorldToScreenPoint(CameraClampLeft.position);
        // A left marker at positive screen x is visible, meaning the view extends past the left
        // boundary.
        if (screenPos.x > 0f)
        {
            // Within the padding the camera eases by _clampSpeed per second, and only when not
            // panning; during a pan just the flag is set.
            if (screenPos.x <= _cameraClampPadding)
            {
                _outOfLeftBoundary = true;
                if(!_isPanningScene)
                {
                    float x = Time.deltaTime * _clampSpeed;
                    Vector3 moveLeft = new Vector3(x, 0f, 0f);
                    moveLeft = MainCamera.transform.TransformVector(moveLeft);
                    moveLeft.y = moveLeft.z = 0;
                    MainCamera.transform.localPosition += moveLeft;
                    _panVelocity = Vector3.zero;
                }
            }
            else
            {
                // Farther inside, the camera snaps so the marker lands on the padding: a marker at
                // 300 px with 0.01 units per pixel moves the camera 2 units along its own right
                // axis, flattened to x.
                float x = (screenPos.x - _cameraClampPadding) * worldUnitsPerPixel;
                Vector3 moveLeft = new Vector3(x, 0f, 0f);
                moveLeft = MainCamera.transform.TransformVector(moveLeft);
                moveLeft.y = moveLeft.z = 0;
                MainCamera.transform.localPosition += moveLeft;
                _panVelocity = Vector3.zero;
                _outOfLeftBoundary = true;
            }
        }
        else
        {
            _outOfLeftBoundary = false;
        }

        Vector3 screenPosRight = MainCamera.WorldToScreenPoint(CameraClampRight.position);
        // Mirrors the left side: a marker within the last 100 pixels is eased back, one farther
        // inside is snapped to Screen.width − 100, and one at or beyond the right edge clears the
        // flag.
        if (screenPosRight.x < Screen.width && screenPosRight.x >= Screen.width - _cameraClampPadding)
        {
            _outOfRightBoundary = true;
            if(!_isPanningScene)
            {
                float x = -Time.deltaTime * _clampSpeed;
                Vector3 moveRight = new Vector3(x, 0f, 0f);
                moveRight = MainCamera.transform.TransformVector(moveRight);
                moveRight.y = moveRight.z = 0;
                MainCamera.transform.localPosition += moveRight;
                _panVelocity = Vector3.zero;
            }
        }
        else if (screenPosRight.x < Screen.width - _cameraClampPadding)
        {
            float x = (screenPosRight.x - Screen.width + _cameraClampPadding) * worldUnitsPerPixel;
            Vector3 moveRight = new Vector3(x, 0f, 0f);
            moveRight = MainCamera.transform.TransformVector(moveRight);
            moveRight.y = moveRight.z = 0;
            MainCamera.transform.localPosition += moveRight;
            _panVelocity = Vector3.zero;
            _outOfRightBoundary = true;
            if (OnCameraReachedRight != null)
                OnCameraReachedRight();
        }
        else
        {
            _outOfRightBoundary = false;
        }

        // Listeners are notified on every call that has a stage, whether or not the camera moved.
        if (OnUpdateScenePan != null)
            OnUpdateScenePan();

        if (GameOverlayWindowCtrl.instance != null)
            GameOverlayWindowCtrl.instance.OnUpdateScenePan();

        if (SceneController.instance != null)
            SceneController.instance.OnUpdateScenePan();
    }

    public void ClampLeft()
    {
        float worldUnitsPerPixel = (2 * MainCamera.orthographicSize) / Screen.height;
        Vector3 screenPos = MainCamera.WorldToScreenPoint(CameraClampLeft.position);
        // Unlike ClampCamera, moves only when the left marker is off screen, bringing it to the
        // padding: at x = −200 the camera shifts by 300 pixels' worth, leaving the marker at 100.
        if (screenPos.x < 0f)
        {
            float x = (screenPos.x - _cameraClampPadding) * worldUnitsPerPixel;
            Vector3 moveLeft = new Vector3(x, 0f, 0f);
            moveLeft = MainCamera.transform.TransformVector(moveLeft);
            moveLeft.y = moveLeft.z = 0;
            MainCamera.transform.localPosition += moveLeft;
        }

        // Called without a null check, so SceneController.instance must exist here.
        SceneController.instance.OnUpdateScenePan();
    }

    public void UpdateGroundTap()
    {
        // A release that ends a pan or drag does not count as a tap.
        if(_isPanningScene || _isDraggingSceneStarted)
        {
            return;
        }

        // Fires only on the frame the left mouse button is released.
        if (!Input.GetMouseButtonUp(0))
        {
            return;
        }

        // _touchPosition still holds the previous frame's value here, because UpdateSceneDrag
        // refreshes it after this call in Update.
        Vector3 raycastPosition = _TryGetRaycastPosition(_touchPosition);
        if(raycastPosition != positiveInfinityVector)
        {
            var evt = new CameraEvent { point = raycastPosition };
            if (OnTapGround != null)
            {
                OnTapGround(evt);
            }
        }
    }

    public void OnMissionLoaded()
    {
        MoveCameraToMission();
        // Clears leftover inertia so the camera does not keep drifting after the reposition.
        _panVelocity = Vector3.zero;
    }

    public void MoveCameraToMission()
    {
        // Slows the boundary ease to 1 unit per second and sets the left flag, so Update keeps
        // calling ClampCamera until the camera has moved back inside the bounds.
        _clampSpeed = 1;
        ClampLeft();
        _outOfLeftBoundary = true;
    }

    private float shakeAmount = 5f;
    private float shakeDuration = 1f;
    public void ShakeCamera()
    {
        ShakeCamera(0.1f, 0.5f);
    }

    public void ShakeCamera(float amount, float duration)
    {
        // Shakes this component's transform, not MainCamera's; a call during a running shake
        // replaces amount, duration and the saved position without starting a second coroutine.
        _originalPos = transform.localPosition;
        shakeAmount = amount;
        shakeDuration = duration;
        if (!isShaking)
            StartCoroutine(_Shake());
    }

    bool isShaking = false;
    Vector3 _originalPos = new Vector3();
    private IEnumerator _Shake()
    {
        isShaking = true;

        // Ends when the duration runs out or OnScenePan clears isShaking, then restores the saved
        // position.
        while (isShaking && shakeDuration > 0.01f)
        {
            transform.localPosition = _originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime;
            yield return null;
        }
        shakeDuration = 0;
        transform.localPosition = _originalPos;
        isShaking = false;
    }

    public void FocusCamera(Vector3 point, float time)
    {
        MoveCameraToPoint(point, time);
        // Passes 1 as the absolute target orthographic size.
        ZoomCamera(1, time);
    }

    public void MoveCameraToPoint(Vector3 point, float time)
    {
        var currentPosition = transform.position;
        // Keeps the current z so only x and y are tweened, over the given seconds with quartic
        // ease-in-out.
        var pos = new Vector3(point.x, point.y, currentPosition.z);
        LeanTween.move(gameObject, pos, time).setEase(LeanTweenType.easeInOutQuart);
    }

    public void ZoomCamera(float zoomFactor, float time)
    {
        // zoomFactor is used as the target orthographic size itself, tweened from the current
        // size.
        var tween = LeanTween.value(MainCamera.orthographicSize, zoomFactor, time);
        tween.setOnUpdate((float val) =>
        {
            MainCamera.orthographicSize = val;
        });
        tween.setEase(LeanTweenType.easeInOutQuart);
    }
}
