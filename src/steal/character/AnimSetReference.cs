/*
 * A mutable holder shared by the mediator and its PlayAnimAction instances, so swapping animSet
 * changes which clips they play.
 */
using UnityEngine;

namespace steal.character
{
    public class AnimSetReference
    {
        public CharacterAnimSet.AnimSet animSet;
    }
}
