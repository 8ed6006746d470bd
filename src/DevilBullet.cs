/*
 * A thrown bullet that reacts on each trigger contact with an IngameEnemy: it fires the linked
 * bullet's collider trigger and slows that enemy. Each collider's enemy is cached per shot, so
 * repeat contacts skip GetComponent.
 */
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.Tank;

public class DevilBullet : ThrouableBullet
{
	[SerializeField]
	protected float slowRate = 0.1f; // %

	[SerializeField] 
	protected float slowDuration = 3f; 

	private Dictionary<Collider2D, IngameEnemy> hitUnits = new Dictionary<Collider2D, IngameEnemy>();

	void Awake () {
	}

	protected override void InitBullet(Vector3 startPos, Vector3 dir) {
		// The cache is cleared before base initialization so that colliders hit on a previous shot
		// are not treated as repeat contacts.
		hitUnits.Clear();

		base.InitBullet(startPos, dir);
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (hitUnits.ContainsKey(collision)) {
			IngameEnemy previous = hitUnits[collision];

				linkedIngameBullet.SetTrigger(true);

				linkedIngameBullet.ColliderTrigger(previous);

			previous.Slow(slowRate, slowDuration);
			return;
		}

		IngameEnemy enemy = collision.GetComponent<IngameEnemy>();

		if (enemy != null) {
			hitUnits.Add(collision, enemy);

			linkedIngameBullet.SetTrigger(true);

			linkedIngameBullet.ColliderTrigger(enemy);

			if (slowDuration > 0)
			{
				enemy.Slow(slowRate, slowDuration);
							}	
		}
	}
}
