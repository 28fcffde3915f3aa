/*
 * Draws a collected particle toward the player each frame while growing it, and hands it back
 * through Player.removeMagnetParticle once it is within 5 units of the player or the player is
 * dying. OnEnable resets the size and pull, so a reused object starts over.
 */
using UnityEngine;
using DG.Tweening;

public class MagnetParticle : MonoBehaviour
{
    private Vector3 _ls = new Vector3();
    private Vector3 _curPos = new Vector3();
    private float _scale = 0.05f;
    private float _pullFraction = 0.99f;
    public MagnetParticle()
    {

    }

    void OnEnable()
    {    
        _scale = 0.05f;
        _ls = new Vector3(_scale, _scale, 1.0f);
        this.transform.localScale = _ls;
        _pullFraction = 0.98f;
    }

    public void init()
    {
        var _seq = DOTween.Sequence();
        _seq.Append(transform.DOMove(Player.instance.transform.position, 0.4f, false).SetEase(Ease.InCubic));
        _seq.OnComplete(removeMe);
    }

    private void Update()
    {
        if (Player.instance.dying)
        {
            removeMe();
            return;
        }

        _pullFraction = _pullFraction - 0.01f;

        _curPos = this.transform.position;
        Vector3 targetPos = Player.instance.transform.position;
        // Moves the particle a rising share of the way each frame. The first Update keeps 97% of
        // its position and adds 3% of the player's; the next keeps 96%, so the pull speeds up.
        _curPos = _curPos * _pullFraction + targetPos * (1.0f - _pullFraction);
        this.transform.position = _curPos;

        if (_scale < 1.0f)
        {
            _scale = _scale + 0.05f;
            if (_scale > 1.0f)
            {
                _scale = 1.0f;
            }
        }
        _ls.x = _scale;
        _ls.y = _scale;
        this.transform.localScale = _ls;


        if (Vector3.Distance(_curPos, targetPos) < 5.0f)
        {
            removeMe();
        }
    }

    void removeMe()
    {
        Player.instance.removeMagnetParticle(this.gameObject);
    }
}
