/*
 * Keeps a collectible star bobbing and spinning in an endless tween, with a material that shows
 * whether it is collected. The first Collect plays particles and destroys the star half a second
 * later.
 */
using DG.Tweening;
using UnityEngine;

public class StarController : MonoBehaviour
{
    public Transform Holder;
    public MeshRenderer Star;
    public ParticleSystem Particles;
    public Material Normal;
    public Material Collected;
    
    private bool isCollected;
    /// <summary>
    /// The setter swaps the material, but Collect writes the field directly, so collecting leaves
    /// the material unchanged.
    /// </summary>
    public bool IsCollected
    {
        set
        {
            Star.material = value ? Collected : Normal;
            isCollected = value;
        }
        get { return isCollected; }
    }

    private Sequence tween;

    private float offset;
    private void Awake()
    {
        Star.gameObject.SetActive(true);
        Particles.gameObject.SetActive(false);

        // A random start angle keeps stars from spinning in step. The rotate target of 360 plus
        // offset completes a full turn from that angle.
        offset = Random.Range(0f, 360f);
        Holder.localEulerAngles = new Vector3(0f, offset, 0f);
        
        tween = DOTween.Sequence();
        tween.Append(Holder.DOLocalMoveY(0.5f, 2f));
        tween.Join(Holder.DOLocalRotate(new Vector3(0f, 360f + offset, 0f), 2f, RotateMode.FastBeyond360));
        tween.SetLoops(-1, LoopType.Restart);
        tween.Play();
    }

    /// <summary>
    /// Hides the mesh on every call but returns true only the first time. An already collected star
    /// returns false and is not destroyed.
    /// </summary>
    public bool Collect()
    {
        Star.gameObject.SetActive(false);

        if (IsCollected)
            return false;
        isCollected = true;

        if (tween != null)
            tween.Kill();

        Star.gameObject.SetActive(false);
        Particles.gameObject.SetActive(true);
        Particles.Clear();
        Particles.Play();
        
        Destroy(gameObject, 0.5f);
        
        return true;
    }
}
