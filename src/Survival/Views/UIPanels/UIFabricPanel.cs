/*
 * Fabric station panel whose only container is "Output". OpenCraftWindow fills the output cells
 * from the recipe's results in order and hides any cells beyond them.
 */
using System;
using Containers.Models;
using Survival.Views.Panels;
using Survival.Widgets;
using UnityEngine;

namespace Survival.Views.UIPanels
{
    public class UIFabricPanel : UIStationAbstractPanel
    {
        public override void ContainerRegister()
        {
            _containers.Add("Output", new Container(_cellInputPrefab, _gridInput));
        }

        public void Listen(string headerLable, Action onCollect, Action onVideo, UIDragItem dragItem)
        {
            Listen(headerLable, onCollect, dragItem, onVideo);
        }

        public override void OpenCraftWindow(Survival.Models.StationRecipe reciept)
        {
            var container = GetConteiner("Output");

            for (int i = 0; i < container.Cells.Length; i++)
            {
                var cell = container.Cells[i];
                // Example: a recipe with 2 results shown in 4 cells fills cells 0 and 1 with each
                // result's icon and amount and hides cells 2 and 3. A null recipe hides every
                // cell.
                if (reciept != null && i < reciept.Result.Length)
                {
                    var item = reciept.Result[i];
                    if (!cell.gameObject.activeSelf)
                    {
                        cell.gameObject.SetActive(true);
                    }
                    cell.SetBackground(item.Item.Icon, item.Amount.ToString());
                }
                else
                {
                    cell.gameObject.SetActive(false);
                }
            }
        }
    }
}
