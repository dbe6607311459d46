/*
 * Presents the respawn options: the player's balance, the respawn price, three choice buttons and
 * a tutorial button, all wired through Listen. The animator bools Main and Tutorial select which
 * layout is shown. Tutorial steps advance through the Next trigger only after OnAnimationDone has
 * set `_animationDone`; SetNextTutorial clears that flag again, so each completed animation allows
 * exactly one step. Show only delays the listen callback, and Hide plays End, then deactivates the
 * window 0.9 s later.
 */
using System;
using Acme.Gui.Abstractions;
using DG.Tweening;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public partial class RespawnWindowView : AbstractWindowPrefab
    {
        [SerializeField] 
        private Animator _animator;

        [SerializeField] 
        private Text _dublonPlayer;

        [SerializeField] 
        private Text _dublonRespawn;

        [SerializeField]
        private UISimpleButton _respawnByDublon;

        [SerializeField]
        private UISimpleButton _respawnByVideo;

        [SerializeField]
        private UISimpleButton _newGame;

        [SerializeField]
        private UISimpleButton _tutorialButton;
        
        private bool _animationDone;
        
        public void SetPlayerDublon(int count)
        {
            _dublonPlayer.text = count.ToString();
        }

        public void SetRespawnPrice(int dublon)
        {
            _dublonRespawn.text = dublon.ToString();
        }

        public void SetTutorial()
        {
            _animator.SetBool("Main", false);
            _animator.SetBool("Tutorial", true);
        }

        public void SetMain()
        {
            _animator.SetBool("Tutorial", false);
            _animator.SetBool("Main", true);
        }

        public void SetNextTutorial()
        {
            // Taps are ignored until the current step reports completion. Clearing the flag after
            // the trigger keeps repeated taps from queuing extra steps.
            if (!_animationDone) return;
            
            _animator.SetTrigger("Next");
            _animationDone = false;
        }
        
        public override void Show(Action listen)
        {
            // Nothing is activated here; the listen callback is simply invoked 0.5 s later.
            DOVirtual.DelayedCall(0.5f,listen.Invoke);
        }

        public override void Hide(Action onComplete)
        {
            _animator.SetTrigger("End");

            DOVirtual.DelayedCall(0.9f, ()=>
            {
                gameObject.SetActive(false);
                onComplete.Invoke();
            });
        }

        public void Listen(Action onVideo, Action onDublon, Action onNewGame)
        {
            _respawnByDublon.Listen(onDublon);
            _respawnByVideo.Listen(onVideo);
            _newGame.Listen(onNewGame);
            _tutorialButton.Listen(SetNextTutorial);
        }

        public override void Unlisten()
        {
            _respawnByDublon.Unlisten();
            _respawnByVideo.Unlisten();   
            _newGame.Unlisten();   
            _tutorialButton.Unlisten();
        }
        
        public void BlockedDublon()
        {
            // DOKill(true) completes any shake still running before starting a new one, so rapid
            // taps do not stack tweens on the same transform.
            _respawnByDublon.transform.DOKill(true);
            _respawnByDublon.transform.DOShakePosition(0.5f, 5, 10);
        }
        
        public void BlockedVideo()
        {
            _respawnByVideo.transform.DOKill(true);
            _respawnByVideo.transform.DOShakePosition(0.5f, 5, 10);
        }

        public void OnAnimationDone()
        {
            _animationDone = true;
        }
        
        public void SetDublonsVisible()
        {
            // Sets IsEnabled on the animator found on the balance text or one of its parents,
            // which makes the balance display visible.
            _dublonPlayer.GetComponentInParent<Animator>().SetBool("IsEnabled", true);
        }
    }
}
