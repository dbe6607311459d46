/*
 * Shows the tool held in the player's hands and plays its draw and use clips on a legacy Animation
 * component. Start instantiates one hidden mesh for each entry in the injected ArmsData and
 * records its clip names. Draw shows the tool whose Name matches uid. Use replays the tool's use
 * clip and runs a callback after a delay. Disable hides the tool and returns to Idle. Draw and Use
 * share _nextTime as a cooldown, so Use is ignored until the current clip has finished.
 */
using Things.Enums;
using System.Collections.Generic;
using Things.Models;
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;

using Survival.Drag;
using Survival.Models;

namespace Survival.Drawers
{
    public partial class ArmsDrawer : MonoBehaviour
    {
        private List<ToolsSettings> _tools = new List<ToolsSettings>();

        private ToolsSettings _current;

        [SerializeField] private Animation _animator;
        [SerializeField] private Transform _parent;
        [SerializeField] private Transform _boating;

        [Zenject.Inject] private ArmsData _db;

        public bool IsDrawing { get; private set; }
        private float _nextTime;


        public GameObject Current
        {
            // HookDrawer reads this to copy the mesh of the held tool; it is null when no tool is
            // shown.
            get { return this._current != null ? this._current.ObjectMesh : null; }
        }

        /// <summary>
        /// В старте мы добавляем все инструменты в список, 
        /// каждый со своим именем, объектом и анимациями
        /// </summary>
        private void Start()
        {
            this.IsDrawing = false;
           
            foreach (Survival.Models.Tools tool in this._db.List)
            {
                GameObject child = Instantiate(tool.MeshObject, this._parent, false);
                
                child.SetActive(false);

                var setting = new ToolsSettings()
                {
                    Name = tool.Name,
                    ObjectMesh = child,
                    Draw = tool.Draw,
                    Use = tool.Use
                };

                this._tools.Add(setting);
            }

            this._animator.Play("Idle");
        }

        public void Disable()
        {
            this.IsDrawing = false;
            if (this._animator != null)
            {
                this._animator.Play("Idle");
            }

            if (this._current != null && this._current.ObjectMesh != null)
            {
                this._current.ObjectMesh.SetActive(false);
                this._current = null;
            }
        }

        public void Draw(ThingUse use, string uid)
        {
            // While a tool is drawn, further Draw calls do nothing until Disable clears IsDrawing.
            if (this.IsDrawing == false)
            {
                // ищем в списке предмет из аргументов
                foreach (var item in this._tools)
                {
                    // The loop has no break, so if several tools share a name the last one wins;
                    // when none match, _current keeps its previous value.
                    if(item.Name == uid)
                    {
                        this._current = item;
                    }
                }

                // если такой предмет не найден - выходим
                if (this._current == null)
                    return;

                this._current.ObjectMesh.SetActive(true);
                this.IsDrawing = true;

                // The animator indexer gives the state of the named clip, and its length sets the
                // earliest time Use is accepted.
                this._nextTime = Time.time + this._animator[this._current.Draw].length;
                
                this._animator.Play(this._current.Draw);

            }
        }

        public void DrawBoating(bool boating)
        {
            this._boating.gameObject.SetActive(boating);
        }

        public void Use(ThingUse use, Action action)
        {
            if (Time.time < this._nextTime)
            {
                return;
            }

            // если такой предмет не найден - выходим
            if (this._current == null)
                return;

            this._nextTime = Time.time +
                       this._animator[this._current.Use].length;
            this._animator.Play(this._current.Use);
            // Spear and fishing rod run the callback halfway through the use clip, and every other
            // tool runs it at the end; for example, a 1.2 second clip fires the spear callback at
            // 0.6 seconds.
            if (use == ThingUse.Spear || use == ThingUse.FishingRod)
            {
                StartCoroutine(CompleteAction(action, this._animator[this._current.Use].length / 2f, true));
            }
            else if (use == ThingUse.Hook || use == ThingUse.MetalHook)
            {
                StartCoroutine(CompleteAction(action, this._animator[this._current.Use].length, false));
            }
            else
            {
                StartCoroutine(CompleteAction(action, this._animator[this._current.Use].length, true));
            }
        }

        /// <summary>
        /// Waits the given number of seconds, then runs the action if one was passed.
        /// </summary>
        private IEnumerator CompleteAction(Action action, float time, bool enabled)
        {
            yield return new WaitForSeconds(time);

            if (action != null) action();
        }


    }
}
