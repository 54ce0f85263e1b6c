using UnityEngine;
using DG.Tweening;
using Dordevel;

public class Explosion : MonoBehaviour
{
    /// <summary>Звуки взрыва</summary>
    [SerializeField] AudioClip[] sounds;
    /// <summary>Цель, за которой следует взрыв (если отсутствует - взрыв неподвижен)</summary>
    Transform followTarget;
    /// <summary>Время затухания</summary>
    [SerializeField] float hideDelay = 2;
    /// <summary>Отложенное скрытие</summary>
    Tween hideTween;

    /// <summary>Вывести взрыв в визуальное поле</summary>
    public virtual void Show(Vector3 position)
    {
        transform.position = position;
        followTarget = null;
        SoundManager.Play(sounds, position);
        gameObject.SetActive(true);
        // The hide is timed by DOTween; a pooled explosion shown again before the delay ends drops
        // the earlier call, so only the latest delay hides it.
        hideTween?.Kill();
        hideTween = DOVirtual.DelayedCall(hideDelay, Hide);
    }

    /// <summary>Вывести взрыв в визуальное поле</summary>
    public virtual void Show(Transform target, bool follow)
    {
        // Showing at the target's position first also clears any follow target left over from an
        // earlier use.
        Show(target.position);
        if (follow)
            followTarget = target;
    }

    /// <summary>Логическое и визуальное скрытие объекта</summary>
    public virtual void Hide()
    {
        // Guards against the delayed call firing after the object has been destroyed by a scene
        // unload.
        if(this != null)
        gameObject.SetActive(false);
    }

    /// <summary>Обновление позиции</summary>
    void FixedUpdate()
    {
        if (followTarget != null)
            transform.position = followTarget.position;
    }
}
