/*
 * Medkit that drops in, or appears already landed, and then runs one coroutine. It registers
 * itself, spawns a set number of heal explosions with a delay between them, and shows a green zone
 * when an explosion finishes. It then fades the zone out, waits for the particles to die down,
 * unregisters and destroys itself. SkipStartAnimation and TeamForHealing must be set before Start
 * runs, because Start and the explosions read them.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// Аптечка. Несколько раз с задержкой лечит союзников и показывает зелёную зону.

public class MedkitBehaviour: MonoBehaviour
{
	private const float GreenZoneFadeInTime = 0.8f;
	private const float GreenZoneFadeOutTime = 0.8f;
	private FxEmitRateController particlesControler = new FxEmitRateController();

	[SerializeField]
	private Animator startAnimation;
	[SerializeField]
	private HealExplosion explosion;
	[SerializeField]
	private ApplySpriteOffsetY spriteContainer;
	[SerializeField]
	private SpriteRenderer greenZone;
	private ParticleSystem particles;
	private Tween greenZoneTween;

	public bool SkipStartAnimation { get; set; }
	public UnitTeam TeamForHealing { get; set; }

	public Vector2 XZ
	{
		get
		{
			Vector3 pos = transform.position;
			return new Vector2(pos.x, pos.z);
		}

		set
		{
			Vector3 pos = transform.position;
			pos.x = value.x;
			pos.z = value.y;
			transform.position = pos;
		}
	}

	private void Awake()
	{
		// Particles are parented to the sprite container and stay stopped until CoMain turns
		// emission up.
		particles = Instantiate(GameController.Instance.BattleEffects.HealParticles, spriteContainer.transform, false);
		particles.transform.localPosition = Vector3.zero;

		var shape = particles.shape;
		shape.scale = new Vector3(128, 120, 30);
		var textureSheet = particles.textureSheetAnimation;
		textureSheet.frameOverTime = 0.2f;

		particles.Stop();
	}

	private void Start()
	{
		if (SkipStartAnimation)
		{
			// Playing the drop clip at normalized time 1 jumps straight to its final pose, so
			// healing starts at once without waiting for a drop event.
			startAnimation.Play("medkit_start", 0, 1);
			StartCoroutine(CoMain());
		}
		else
		{
			startAnimation.GetComponent<AnimationEventHandler>().AnimationEvent += OnMedkitDropped;
			startAnimation.enabled = true;
		}
	}

	private void OnMedkitDropped()
	{
		// Unsubscribing on the first event means a repeated event cannot start a second CoMain.
		startAnimation.GetComponent<AnimationEventHandler>().AnimationEvent -= OnMedkitDropped;
		StartCoroutine(CoMain());
	}

	private IEnumerator CoMain()
	{
		GameController.Instance.UnitRegister.Medkits.Add(this);

		float healCount = BattleParams.Instance.MedkitHealCount;
		float healDelaySec = BattleParams.Instance.MedkitHealDelaySec;

		particlesControler.EmitMax(particles);

		// With healCount 3 the loop runs i = 0, 1, 2; the delay follows the first two explosions,
		// and the last one (i == 2) winds the particles down instead.
		for (int i = 0; i < healCount; i++)
		{
			var explosionInstance = Instantiate(explosion, transform, false);
			explosionInstance.gameObject.SetActive(true);
			explosionInstance.transform.localPosition += new Vector3(0, 0, -0.01f);

			// In campaign mode the left team is always healed, whatever TeamForHealing holds.
			if (GameController.Settings.Mode == GameController.Mode.Campaign)
				explosionInstance.SetTeamForHealing(UnitTeam.Left);
			else
				explosionInstance.SetTeamForHealing(TeamForHealing);

			explosionInstance.Explode(() =>
			{
				ShowGreenZone();
				Destroy(explosionInstance.gameObject);
			}, SkipStartAnimation ? UnitUpgradeManager.Instance.GetRecord(CreatureTemplate.CreatureType.h_medic).CurrentRank : 0);

			bool isLastExplosion = i == healCount - 1;
			if (isLastExplosion)
			{
				particlesControler.EmitFromMaxToMin(particles);
				Destroy(startAnimation.gameObject);
			}
			else
			{
				// Delay
				float healDelayEnd = Time.fixedTime + healDelaySec;
				// The delay is measured in fixed time and checked every fixed update, so it
				// follows the physics clock.
				while (Time.fixedTime < healDelayEnd)
				{
					yield return WaitFor.FixedUpdate;
				}
			}
		}

		yield return new WaitForSeconds(GreenZoneFadeInTime);

		HideGreenZone();

		// This waits for the fade-out plus one particle lifetime, so the last emitted particles
		// finish before the object is destroyed.
		yield return new WaitForSeconds(GreenZoneFadeOutTime + particles.main.startLifetime.constant);

		TweenUtils.KillAndNull(ref greenZoneTween);
		if (greenZone != null)
			Destroy(greenZone.gameObject);
		GameController.Instance.UnitRegister.Medkits.Remove(this);
		Destroy(gameObject);
	}

	private void ShowGreenZone()
	{
		// Every explosion calls this, but only the first one starts the fade-in; later calls
		// return at once.
		if (greenZone.gameObject.activeSelf)
			return;

		greenZone.gameObject.SetActive(true);
		// The sprite's authored alpha is the fade target, read before it is set to 0.
		float targetA = greenZone.color.a;
		greenZone.SetAlpha(0);

		TweenUtils.KillAndNull(ref greenZoneTween);
		greenZoneTween = DOTween.To(() => TryGetGreenZoneColorA(), v => TrySetGreemZoneColorA(v), targetA, GreenZoneFadeInTime).OnKill(() => greenZoneTween = null);
	}

	private float TryGetGreenZoneColorA()
	{
		// The tween getter and setter check for null because the tween can still run after
		// greenZone has been destroyed.
		if (greenZone == null)
			return 0;
		return greenZone.color.a;
	}

	private void TrySetGreemZoneColorA(float v)
	{
		if (greenZone == null)
			return;

		greenZone.SetAlpha(v);
	}

	private void HideGreenZone()
	{
		if (greenZone == null)
			return;

		TweenUtils.KillAndNull(ref greenZoneTween);
		greenZoneTween = DOTween.To(() => TryGetGreenZoneColorA(), v => TrySetGreemZoneColorA(v), 0, GreenZoneFadeOutTime).OnKill(() => greenZoneTween = null);
	}

	private void OnDisable()
	{
		particlesControler.StopMinToMaxEmit(particles);
	}
}
