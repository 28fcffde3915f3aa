/*
 * An up-sell sign parented to the main camera. It slides down into view with a tween and, once it
 * lands, sprays stars each frame until makeUnavail slides it back up and deactivates it. Stars
 * come from a pooled list: getStar reuses a cached star or instantiates the prefab, and each
 * NoAdsStar calls removeStar once it has travelled the view height, returning itself to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
       
public class NoAdsUpSellSign : MonoBehaviour
{

    public GameObject StarPF;

    float _h;
    Vector3 _offScreenPos;
    Vector3 _onScreenPos;

    float _starAngle = -180;
    float _starSpeed = 6f;
    float _starDist = 0;

    public bool avail = false;

    List<GameObject> _starCache = new List<GameObject>();

    // Use this for initialization
    void Awake()
    {
        this.transform.parent = Camera.main.transform;
        _h = GetComponent<SpriteRenderer>().bounds.size.y;
        avail = false;

        float cH = Camera.main.orthographicSize;
        // Local y is measured from the camera centre, and orthographicSize is the half-height, so
        // both positions lie above the top edge: by 1.2 sign heights off screen and by 0.1 when
        // shown.
        _offScreenPos = new Vector3(-6, cH + _h * 1.2f, 1f);
        _onScreenPos = new Vector3(-6, cH + _h * 0.1f, 1f);
        this.transform.localPosition = _offScreenPos;

        Vector3 tr = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
        Vector3 bl = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));

        _starDist = tr.y - bl.y;
    }

    public void showUpSell()
    {
        this.transform.localPosition = _offScreenPos;

        this.gameObject.SetActive(true);

        Sequence sq = DOTween.Sequence();
        sq.Append(transform.DOLocalMoveY(_onScreenPos.y, 0.6f).SetEase(Ease.OutBack, 1.7f, 0.2f));
        sq.OnComplete(makeAvail);
    }

    public void makeAvail()
    {
        avail = true;
    }

    public void makeUnavail()
    {
        avail = false;
        DOTween.Sequence().Insert(0, transform.DOLocalMoveY(_offScreenPos.y, 0.6f).SetEase(Ease.InBack,1.2f,0.2f)).OnComplete(hideAll);
    }

    void hideAll()
    {
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (avail)
        {
            // Turns the emit angle by 10 degrees a frame, wrapping into (-180, 180], and fires a
            // pair of stars on opposite sides, so the two arms make a full turn every 36 frames.
            _starAngle += 10;
            if (_starAngle > 180)
            {
                _starAngle -= 360;
            }
            addStar(_starAngle);
            addStar(_starAngle + 180);
        }
    }

    void addStar(float ang)
    {
        GameObject s = getStar();
        Vector3 sp = this.transform.position;
        sp.y -= _h * 0.5f;
        s.GetComponent<NoAdsStar>().init(this, sp, ang, _starSpeed, _starDist);
    }

    GameObject getStar()
    {
        GameObject r;
        if (_starCache.Count > 0)
        {
            r = _starCache[0];
            _starCache.RemoveAt(0);
        }
        else
        {
            r = GameObject.Instantiate(StarPF);
        }

        r.SetActive(true);
        return r;
    }

    public void removeStar(GameObject star)
    {
        star.SetActive(false);
        _starCache.Add(star);
    }

}
