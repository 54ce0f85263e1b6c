/*
 * Orbits the hangar camera around a pivot. Drags rotate RotatePoint directly; between touches
 * Update lets the pitch fling decay and eases yaw toward a constant spin. MovePosition tweens the
 * camera and pivot to a preset over one second, and Update does nothing while that tween runs. A
 * preset with LockRotation stops rotation and ignores drags. Init, or a MovePosition that finds
 * its preset, must come before the first Update, which reads the current preset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Default.Utils;

public class HangarCamera : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private float Acceleration = 0.01f;
    [SerializeField] private float MaxSpeed = 20f;
    [SerializeField] private float RotateSpeed = 2f;
    [SerializeField] private float MinAngleX = -20;
    [SerializeField] private float MaxAngleX = 20;
    [SerializeField] private float DragKoef = 0.1f;
    [SerializeField] private float CameraSize = 0.2f;
    [SerializeField] private float MinDistance = 2f;
    [SerializeField] private Transform RotatePoint;
    [SerializeField] private Transform CameraTransform;

    private bool _isUse;
    private float _rotateVelositySign;
    private float _cameraDistance;

    private Vector3 _rotateVelocity = Vector3.zero;
    /// <summary>
    /// Start value for each preset tween: Init's local position, then wherever the last tween left
    /// it.
    /// </summary>
    private Vector3 _cameraBasePosition;
    private Sequence _movePositionSequence;

    private bool _dragged;

    [SerializeField] private CameraPositionParams[] CameraPositions;
    private CameraPositionParams _currentCameraPositionParams;

    public void Init()
    {
        _cameraDistance = (RotatePoint.position - CameraTransform.position).magnitude;
        _cameraBasePosition = CameraTransform.localPosition;

        _dragged = false;

        MovePosition(CameraPositionType.HalfRight);
    }

    void Update()
    {
        if(_movePositionSequence != null && _movePositionSequence.IsActive()) return;

        if (_currentCameraPositionParams.LockRotation)
        {
            _rotateVelocity = Vector3.zero;
            CollisionCheck();
            return;
        }


        if (!_isUse)
        {
            // The pitch fling loses Acceleration each frame until it snaps to zero; the step is
            // per frame, so its pace depends on frame rate.
            if (Mathf.Abs(_rotateVelocity.x) > Acceleration)
            {
                _rotateVelocity.x -= Acceleration*Mathf.Sign(_rotateVelocity.x);
            }
            else
            {
                _rotateVelocity.x = 0;
            }

            // Yaw eases toward RotateSpeed in its current direction. With Acceleration 0.01 and
            // RotateSpeed 2, a yaw of 5 drops to 4.99 and a yaw of -5 rises to -4.99 each frame,
            // snapping to ±2 once within 0.01. Mathf.Sign(0) is 1, so a still camera starts
            // spinning in the positive direction.
            _rotateVelositySign = Mathf.Sign(_rotateVelocity.y);
            if (Mathf.Abs(_rotateVelocity.y - RotateSpeed*_rotateVelositySign) > Acceleration)
            {
                _rotateVelocity.y -= Acceleration*Mathf.Sign(_rotateVelocity.y - RotateSpeed*_rotateVelositySign);
            }
            else
            {
                _rotateVelocity.y = RotateSpeed*_rotateVelositySign;
            }

            RotatePoint.localEulerAngles += _rotateVelocity*Time.unscaledDeltaTime;

            CheckAngle();
            CollisionCheck();
        }
        else
        {
            // Holding the pointer still halves the velocity each frame, so release gives no fling;
            // a frame with a drag only clears the flag.
            if (!_dragged)
            {
                _rotateVelocity *= 0.5f;
            }
            else
            {
                _dragged = false;
            }


        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_currentCameraPositionParams.LockRotation)
            return;

        // Vertical pointer motion becomes pitch and horizontal motion becomes yaw, scaled by
        // DragKoef over screen width: a 100px sideways move with DragKoef 0.1 on a 1000px screen
        // turns 0.01 degrees.
        var angle = new Vector3(-eventData.delta.y, eventData.delta.x)*DragKoef/Screen.width;
        if (angle.magnitude > MaxSpeed)
        {
            angle *= MaxSpeed/angle.magnitude;
        }
        RotatePoint.localEulerAngles += angle;

        CheckAngle();
        CollisionCheck();

        // Blends the velocity toward this frame's angle per second, on the same unscaled time
        // as the fling, so the fling on release matches the drag speed.
        _rotateVelocity = _rotateVelocity*0.5f + angle*0.5f*(1/Time.unscaledDeltaTime);
        _dragged = true;
    }

    private void CheckAngle()
    {
        var angle = RotatePoint.localEulerAngles;
        // Unity reports euler angles from 0 to 360, so a pitch of -10 reads as 350; the angles
        // pass through NormolizedAngle before the pitch is clamped.
        angle = angle.NormolizedAngle();
        if (angle.x < MinAngleX)
        {
            angle.x = MinAngleX;
        }
        else if (angle.x > MaxAngleX)
        {
            angle.x = MaxAngleX;
        }

        RotatePoint.localEulerAngles = angle;
    }


    private void CollisionCheck()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isUse = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isUse = false;
    }

    public void MovePosition(CameraPositionType positionType)
    {
        // Killing the running tween keeps it from fighting the new one and leaves the transforms
        // where it stopped.
        if (_movePositionSequence != null)
        {
            _movePositionSequence.Kill();
        } 

        for (var i = 0; i < CameraPositions.Length; i++)
        {
            // The first preset of the wanted type is used; with no match, the old tween is still
            // killed and the current preset stays.
            if (CameraPositions[i].Type == positionType)
            {
                _movePositionSequence = DOTween.Sequence().
                    Append(DOTween.To(() => _cameraBasePosition, x =>
                    {
                        _cameraBasePosition = x;
                        CameraTransform.localPosition = _cameraBasePosition;
                    }, CameraPositions[i].CameraPosition, 1))
                    .Join(CameraTransform.DOLocalRotate(CameraPositions[i].CameraRotation, 1))
                    .Join(RotatePoint.DOLocalMove(CameraPositions[i].PointPosition, 1))
                    .Join(RotatePoint.DOLocalRotate(CameraPositions[i].PointRotation, 1));

                _movePositionSequence.Play();
                
                // The preset applies at once, so its LockRotation blocks drags during the move as
                // well.
                _currentCameraPositionParams = CameraPositions[i];
                break;
            }
        }
    }

    public enum CameraPositionType
    {
        Center,
        Left,
        Right,
        TopLeft,
        TopRight,
        HalfLeft,
        HalfRight
    }

    [System.Serializable]
    public class CameraPositionParams
    {
        public CameraPositionType Type;
        public Vector3 CameraPosition;
        public Vector3 CameraRotation;
        public Vector3 PointPosition;
        public Vector3 PointRotation;
        public bool LockRotation;
    }
}
