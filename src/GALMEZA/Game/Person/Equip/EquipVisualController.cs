/*
 * Shows the weapon a character holds by spawning its model from the pool, attaching it to the
 * right-hand anchor and setting the animator's attack parameters. Each call to EquipWeapon first
 * despawns the model it placed last time, so passing null just unequips. The model name comes from
 * the weapon name with a leading tier prefix removed. Reset must fill Animator and _IkManager
 * before EquipWeapon runs.
 */
using System;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Enums;
using GALMEZA.Patterns;
using GALMEZA.Portable;
using GALMEZA.Portable.Pool;
using GALMEZA.Portable.Singletons;
using UnityEngine;

namespace GALMEZA.Game.Person.Equip
{
    /// <summary>
    /// Контроллер визуализации экипировки.
    /// Убирает видимую причастность интерфейса к любой логике.
    /// Получает команду для экипировки определённого оружия
    /// и отображает его в руках(при наличии)
    /// </summary>
    public class EquipVisualController : MonoBehaviour
    {
        /// <summary>
        /// Точка прикрепления правой руки
        /// </summary>
        public Transform RightHand;
        /// <summary>
        /// Точка прикрепления левой руки
        /// </summary>
        public Transform LeftHand;
        /// <summary>
        /// Ссылка на аниматор
        /// </summary>
        public Animator Animator;

        public HandsIKManager _IkManager;

        /// <summary>
        /// Экипированное оружие
        /// </summary>
        [Tooltip("Экипированное оружие")]
        [SerializeField]
        public GameObject _weaponEquiped;

	    public string[] tirs = { "Makeshift", "Skilful" };

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, and the context
        /// menu item lets it be run by hand.
        /// </summary>
        [ContextMenu("Init")]
        public void Reset()
        {
            Animator = gameObject.GetComponent<Animator>();
            // The manager is searched from the parent down, so this object needs a parent or this
            // line throws.
            _IkManager =  transform.parent.GetComponentInChildren<HandsIKManager>();
        }

        /// <summary>
        /// Экипирует оружие, с заранее заданным режимом атаки
        /// </summary>
        /// <param name="weapon"></param>
        public void EquipWeapon(Weapon weapon)
        {
            // The old model goes back to the pool before anything else, so a failed spawn below
            // still leaves the hands empty.
            if (_weaponEquiped)
            {
                AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(_weaponEquiped);
                _weaponEquiped = null;
            }
            // Zero in all three parameters is the animator state for empty hands, and no IK pair
            // is chosen.
            if (weapon == null)
            {
                Animator.SetFloat("AttackState",0);
                Animator.SetInteger("AttackType",0);
                Animator.SetInteger("EquipedHand",0);
                return;
            }
            _IkManager.SetActivePair(weapon);

            var prefabName = string.Empty;
			// The match is ordinal and case-sensitive, and the first matching entry wins:
			// "MakeshiftSword" becomes "Sword" and then "Items/Sword".
			foreach (string t in tirs) {
		        if (weapon.Name.StartsWith (t, StringComparison.Ordinal)) {
			        prefabName = weapon.Name.Substring (t.Length);
			        break;
		        }
		    }

		    // A name equal to a prefix, such as "Makeshift", leaves nothing after the cut, so the
		    // full name is used and gives "Items/Makeshift".
		    if (string.IsNullOrEmpty (prefabName)) {
			    prefabName = weapon.Name;
		    }
		    prefabName = "Items/" + prefabName;


		    _weaponEquiped = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(prefabName);

	        if(!_weaponEquiped)
            {
                Debug.LogError(string.Format("There is No Weapon Model. Parsed Name: {0}. Balance Name:{1}", prefabName, weapon.Name));
                return;
            }
            // SetParent keeps the world pose by default, so the local values are reset to snap the
            // model onto the hand anchor.
            _weaponEquiped.transform.SetParent(RightHand);
            _weaponEquiped.transform.localPosition = Vector3.zero;
            _weaponEquiped.transform.localScale = Vector3.one;
            _weaponEquiped.transform.localRotation = Quaternion.identity;
            _weaponEquiped.SetLayerRecursive(30);

            // The attack type goes both to a float parameter, for blending, and to an integer
            // parameter.
            Animator.SetFloat("AttackState",(int)weapon.AttackType);
            Animator.SetInteger("AttackType",(int)weapon.AttackType);
            Animator.SetInteger("EquipedHand",1);
        }
    }
}
