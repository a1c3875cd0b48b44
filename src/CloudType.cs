/// <summary>
/// Shape tested by ParticleCloud.IsInCloud.
/// </summary>
public enum CloudType
{
	Sphere,
	Rectangle
}
