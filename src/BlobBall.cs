/*
 * An empty BallParticle subtype, so blob balls can be told apart by type.
 */
using UnityEngine;

public class BlobBall : BallParticle
{
}
