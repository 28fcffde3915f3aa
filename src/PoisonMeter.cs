/*
 * Shows a ring of twelve units around the player that turn into skulls as the player's time in gas
 * grows. init builds the ring and must run before Update. Each frame, Update converts timeInGas
 * into a unit index. LateUpdate keeps the ring on the player, and the meter destroys itself once
 * the player is dying.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoisonMeter : MonoBehaviour
{

    public GameObject poisonMeterUnitPF;
    List<PoisonMeterUnit> _units;

    int _numUnits = 12;
    float _dist = 30.0f;

    float _max = 4.0f;
    float _timeGap;
    int _index;

	private void Awake() {
	}

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.instance.dying) {
			Destroy(gameObject);
            return;
        }

		float timeInGas = Player.instance.timeInGas;
        // Example: maxTime 4 gives _timeGap 4/12 ≈ 0.333, so 1.0 s in gas floors to index 3.
        int ti = Mathf.FloorToInt(timeInGas / _timeGap);

		UpdateSkullAnimation(ti);
    }

	private void UpdateSkullAnimation(int ti) {

        // Only the unit at the new index animates, so a jump from 0 to 3 skips units 1 and 2. On a
        // decrease, only the unit at the old index is reset. The bounds checks ignore indexes past
        // the last unit.
        if (ti != _index)
        {
            if (ti > _index)
            {
            	_index = ti;

                if (_index >= 0 && _index < _units.Count) {
					_units[_index].animateToSkull ();
				}
            }
            else { // Gas mined (skull to poison)
                if (_index >= 0 && _index < _units.Count) {
                    _units[_index].resetSprite();
                }
                _index = ti;
            }
        }
    }

    private void LateUpdate()
    {
        transform.position = Player.instance.transform.position;
    }

    public void init(float maxTime = 4.0f)
    {
        transform.position = Player.instance.transform.position;
        transform.localPosition = new Vector3(0.0f, 10.0f, 0.0f);

        _units = new List<PoisonMeterUnit>();

        float deltaAngle = 360.0f / _numUnits;
        float angle = 90.0f;
        for (int i = 0; i < _numUnits; i++)
        {
            // With twelve units, each step is -30 degrees, starting from 90.
            float a = angle + i * -deltaAngle;
            
            // Transform
            Vector2 vec = RalnozoUtils.vectorFromAngle(a, _dist, _dist);

            // Create instance
            GameObject go = Instantiate(poisonMeterUnitPF) as GameObject;
            go.transform.position = Vector3.zero;
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(vec.x, vec.y, 0.0f);

            // store
            _units.Add(go.GetComponent<PoisonMeterUnit>());
        }

        _max = maxTime;
        _timeGap = _max / _numUnits;
        _index = 0;

		_units [_index].animateToSkull ();
    }
}
