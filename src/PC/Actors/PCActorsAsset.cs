/*
 * Describes an actor asset as serializable data plus a character image held as a VM resource. Each
 * owner loads the image and later releases it, and GetCharacterImage reads the loaded sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VM;

namespace PC.Actors
{
    [Serializable]
    public class PCDataActorsTuple
    {
        public string ID;
        /// <summary>
        /// When this is empty, a leader's displayed name is the translation of NameKeys[0].
        /// </summary>
        public string Name;
        public List<string> NameKeys = new List<string>();
        public string FluffKey;
    }

    /// <summary>
    /// A character; its image is loaded while an owner holds it, and null otherwise.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Actors/Actor", fileName = "PCActorsAsset")]
    public class PCActorsAsset : ScriptableObject
    {
        public PCDataActorsTuple Data;
        [SerializeField] private VMResourceObject CharacterImage;

        public Sprite GetCharacterImage => CharacterImage.GetLoadedObject<Sprite>();

        public void LoadFullCharacter(object owner) => CharacterImage.LoadItem<Sprite>(owner);

        public void ReleaseImages(object owner) => CharacterImage.ReleaseItem(owner);
    }

    public class PCActorsAssetSet : PCAssetSet<PCActorsAsset>
    {
    }
}
