/*
 * Describes food for IEater.Eat: a movable item with an edibility flag and colours.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Eating
{
    public interface IEdible : IMoveable
    {
        bool IsEdible { get; }

        Color[] EdibleColors { get; }
    }
}
