/// <summary>
/// What every particle system shares: the owner's data its particles read (a Fire, a beam, ...).
/// </summary>
public abstract class MagicParticleSystem {
	public object data;
}
