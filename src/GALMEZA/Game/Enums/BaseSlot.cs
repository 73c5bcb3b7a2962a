/*
 * Base for UI slots with an icon, a background and a count text. ChangeActive keeps one
 * highlighted slot through a variable the caller holds. SetEmpty hides the icon and count
 * together, and Despawn returns the slot to SmartPool. Subclasses supply SetActive and may
 * override the InitializeSlot overloads, whose base bodies do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.Pool;

namespace GALMEZA.Game.Enums
{
    public abstract class BaseSlot : MonoBehaviour, ISlot
    {
        public Image image;            //UI отрисовка иконки
        public Image backGround;
        public Text countText;         //UI отрисовка текста
        public bool updateInventory;   //маркер показывает нужно ли подгружать данные из инвентаря в слот или нет

        public Color activeColor;
        public Color inactiveColor;

        public bool isEmpty;           //пустой ли слот
        public bool isInactive;
        public abstract void SetActive();

        public virtual void OnlyIcon(bool state) {
            // The base version only logs an error.
            Debug.LogError("OnlyIcon");
        }

        /// <summary>
        /// инициализация сслота
        /// </summary>
        /// <param name="id">id предмета которым он будет заполнен</param>
        /// <param name="count">колличество предметоа</param>
        public virtual void InitializeSlot(int id, int count) {
            
        }

        public void InitializeSlot(string name, int count) {
        }
        
        /// <summary>
        /// The caller's variable holds the current active slot: the old one is set to
        /// inactiveColor, this one gets activeColor and is written back through ref. Calling it on
        /// the slot already active changes nothing.
        /// </summary>
        public void ChangeActive(ref BaseSlot activeSlot)
        {
            if (activeSlot == this)
                return;

            if (activeSlot != null)
            {
                activeSlot.backGround.color = inactiveColor;
            }
            activeSlot = this;
            activeSlot.backGround.color = activeColor;
        }

        public virtual void InitializeSlot(int id, int count, int handlerId) {
        }

        public void Despawn()
        {
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(gameObject);
        }

        public void SetActiveCountText(bool state) {
            if (countText != null)
            {
                countText.gameObject.SetActive(state);
                countText.enabled = state;
            }
        }

        public void SetEmpty(bool state)
        {
            isEmpty=state;

            SetActiveCountText(!state);
            // An empty slot keeps its image but paints it clear; a filled one resets the tint to
            // white.
            image.color = state ? Color.clear : Color.white;
        }

        public void SetInteractive(bool state)
        {
            // Requires a Button on the same GameObject.
            GetComponent<Button>().interactable = state;
        }
    }  
}
