/*
 * Repeatedly poisons the area around itself. A timer fills the progress bar, and every CycleLength
 * seconds it plays particles and a sound and slows each worker within AttackRadius for
 * SlowDuration. A radar sprite scaled to the radius is shown only while the pointer is over the
 * parent interactable.
 */
using Interactable;
using UnityEngine;
namespace game
{
    public class PoisonCloudSpell : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _poisonParticles;
        [SerializeField]
        private CProgressBar _progressBar;
        [SerializeField]
        private SpriteRenderer _radarImage;
        private float _timePassed;

        public float CycleLength = 25f;
        public float SlowDuration = 15f;
        public float AttackRadius = 1.5f;

        void OnValidate()
        {
            if (_radarImage.sprite == null) return;
            // Scales the sprite so its world size equals the diameter; for example, AttackRadius
            // 1.5 with a 1-unit sprite gives a scale of 3.
            _radarImage.transform.localScale = new Vector3
                (2 * AttackRadius / _radarImage.sprite.bounds.size.x,
                        2 * AttackRadius / _radarImage.sprite.bounds.size.y,
                        1f);
        }

        private void Start()
        {
            // Repeats the editor-time scaling so the radar also matches AttackRadius at runtime.
            _radarImage.transform.localScale = new Vector3
                (2 * AttackRadius / _radarImage.sprite.bounds.size.x,
                        2 * AttackRadius / _radarImage.sprite.bounds.size.y,
                        1f);
            _radarImage.gameObject.SetActive(false);
            var mouseEvents = GetComponentInParent<IMouseEvents>();
            mouseEvents.OnMouseEnterInteraction.AddListener(() =>
            {
                _radarImage.gameObject.SetActive(true);
            });
            mouseEvents.OnMouseExitInteraction.AddListener(() =>
            {
                _radarImage.gameObject.SetActive(false);
            });
        }

        private void OnDisable()
        {
            // A disabled cloud starts its cycle over when it is enabled again.
            _timePassed = 0;
        }

        private void Update()
        {
            _timePassed += Time.deltaTime;
            // The bar is filled before the check, so on the trigger frame it can show full just
            // before the timer resets.
            _progressBar.FillPercentAmount(_timePassed / CycleLength);
            if (_timePassed < CycleLength) return;
            _timePassed = 0;

            PoisonCloud();
        }

        private void PoisonCloud()
        {
            _poisonParticles.Play();
            GameController.Instance.GetSoundManager().PlayOneShotSound("poison_cloud");
            CLevelController.Instance.GetUnitController()
                .GetWorkersInZone(transform.position, AttackRadius, E_PEOPLE_TYPE.E_WORKER)
                .ForEach(w => w.CharacterController.ApplyEffect(new SlowEffect(w.CharacterController, SlowDuration, 50)))
                ;
        }
    }

}
