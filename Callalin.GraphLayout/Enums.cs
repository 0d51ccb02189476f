namespace Callalin.GraphLayout
{
    /// <summary>
    /// Specifies Graphviz engine type to call.
    /// </summary>
    public enum Engine
    {
        ///<summary>
        ///Radial layout after the BCC decomposition.
        ///</summary>
        TwoPi = 4,

        /// <summary>
        /// Undirected spring model.
        /// </summary>
        FDP = 3,

        /// <summary>
        /// Circular layout after the BCC decomposition.
        /// </summary>
        Circo = 2,

        /// <summary>
        /// Undirected spring model.
        /// </summary>
        Neato = 1,

        /// <summary>
        /// Hierarchical structure.
        /// </summary>
        Dot = 0
    }

    /// <summary>
    /// Specifies the type of the graph provided.
    /// </summary>
    public enum GraphType
    {
        /// <summary>
        /// Undirected graph.
        /// </summary>
        Undirected = 1,

        /// <summary>
        /// Directed graph.
        /// </summary>
        Directed = 0
    }

    /// <summary>
    /// Specifies available graph node shapes.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Triangle.
        /// </summary>
        Triangle = 14,

        /// <summary>
        /// Trapezium.
        /// </summary>
        Trapezium = 13,

        /// <summary>
        /// Septagon.
        /// </summary>
        Septagon = 12,

        /// <summary>
        /// Rectangle.
        /// </summary>
        Rectangle = 11,

        /// <summary>
        /// Point.
        /// </summary>
        Point = 10,

        /// <summary>
        /// Pentagon.
        /// </summary>
        Pentagon = 9,

        /// <summary>
        /// Parallelogram.
        /// </summary>
        Parallelogram = 8,

        /// <summary>
        /// Octagon.
        /// </summary>
        Octagon = 7,

        /// <summary>
        /// Inversed triangle.
        /// </summary>
        InvTriangle = 6,

        /// <summary>
        /// Inversed trapezium.
        /// </summary>
        InvTrapezium = 5,

        /// <summary>
        /// Inversed house.
        /// </summary>
        InvHouse = 4,

        /// <summary>
        /// House.
        /// </summary>
        House = 3,

        /// <summary>
        /// Hexagon.
        /// </summary>
        Hexagon = 2,

        /// <summary>
        /// Ellipse.
        /// </summary>
        Ellipse = 1,

        /// <summary>
        /// Diamond.
        /// </summary>
        Diamond = 0
    }
}
