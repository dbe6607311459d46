/*
 * Installer asset that fills a static name-to-sprite lookup from its serialized sprite list, which
 * GetSprite then reads from anywhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Other.UISupport
{
    /// <summary>
    /// Установщик атласов
    /// </summary>
    [CreateAssetMenu(menuName = "Other/Atlases", fileName = "Atlases")]
    public class UIAtlases : ScriptableObjectInstaller<UIAtlases>
    {
        /// <summary>
        /// Because this map is static, every installer instance writes into the same one, and a
        /// later sprite with the same name overwrites an earlier one.
        /// </summary>
        private static readonly Dictionary<string, Sprite> DictionarySprites = new Dictionary<string, Sprite>();

        public UIAtlases()
        {
            _sprites = new List<Sprite>();
        }

        [SerializeField] private List<Sprite> _sprites;

        public override void InstallBindings()
        {
            foreach (var item in _sprites)
            {
                try
                {
                    DictionarySprites[item.name] = item;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, including any lookup made before
        /// InstallBindings has run.
        /// </summary>
        public static Sprite GetSprite(string spriteName)
        {
            try
            {
                return DictionarySprites[spriteName];
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
