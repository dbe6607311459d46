namespace DefaultNamespace.Survival.Islands
{
    // The kinds of island; IslandModel maps each to its scene ("Otmel", "Container", "CityScene").
    public enum IslandTypes
    {
        Sandbank,
        Container,
        FloodedCity
    }
}
