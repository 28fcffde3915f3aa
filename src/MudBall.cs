/*
 * A BallParticle subclass with no members of its own; all behaviour is inherited.
 */
using UnityEngine;

public class MudBall : BallParticle
{
}
