/*
 * Shows a charge from 0 to 1 as a bar whose length drains linearly; Recharge adds charge, capped
 * at 1, and tints the bar.
 */
using UnityEngine;

public class WandBarProto : MonoBehaviourBase
	{
	public GameObject wandBarBox;
	public float dischargePerSecond = 0.25f;
	public float barMaxScale = 65f;
	private float charge;

	public float Charge { get { return charge; } }

	void Start()
		{
		}

	void Update()
		{
		UpdateBox();

		if (charge > 0f)
			{
			charge = Mathf.Max(charge - dischargePerSecond * Time.deltaTime, 0f);
			}
		}
		
	public void Recharge(MagicColor chargeColor, float chargeAdd = 1f)
		{
		charge = Mathf.Min(1f, charge + chargeAdd);
		wandBarBox.GetComponent<Renderer>().material.color = SingletonPersistent<Constants>.Instance.GetMagicColor(chargeColor);
		}
		
	private void UpdateBox()
		{
		Transform t = wandBarBox.transform;
		
		// A charge of 0.5 gives length 32.5 with its centre at -16.25, half its length left of the
		// parent origin.
		float curScale = barMaxScale * charge;
		
		t.localScale = new Vector3(curScale, 2, 2);
		t.localPosition = new Vector3(-0.5f * curScale, 0, 0);
		}
	}
