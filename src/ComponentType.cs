/// <summary>
/// Four component kinds; Image is 0 and SpriteRenderer is 3.
/// </summary>
public enum ComponentType
{
    Image,
    Text,
    RawImage,
    SpriteRenderer
}
