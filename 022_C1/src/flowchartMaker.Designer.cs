internal class PointPairShape01 : GroupShape2 {
    public PointPairShape01() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape01(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape01(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape01(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kae;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape02 : GroupShape2 {
    public PointPairShape02() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape02(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape02(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape02(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kaf;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape03 : GroupShape2 {
    public PointPairShape03() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape03(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape03(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape03(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kag;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape04 : GroupShape2 {
    public PointPairShape04() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape04(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape04(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape04(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kah;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape05 : GroupShape2 {
    public PointPairShape05() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape05(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape05(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape05(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kai;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape06 : GroupShape2 {
    public PointPairShape06() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape06(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape06(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape06(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kaj;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape07 : GroupShape2 {
    public PointPairShape07() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape07(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape07(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape07(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kak;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape08 : GroupShape2 {
    public PointPairShape08() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape08(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape08(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape08(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kat;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape09 : GroupShape2 {
    public PointPairShape09() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape09(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape09(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape09(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kau;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape10 : GroupShape2 {
    public PointPairShape10() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape10(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape10(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape10(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kav;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape11 : GroupShape2 {
    public PointPairShape11() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape11(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape11(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape11(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbi;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape12 : GroupShape2 {
    public PointPairShape12() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape12(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape12(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape12(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbj;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape13 : GroupShape2 {
    public PointPairShape13() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape13(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape13(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape13(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbk;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape14 : GroupShape2 {
    public PointPairShape14() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape14(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape14(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape14(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbl;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape15 : GroupShape2 {
    public PointPairShape15() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape15(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape15(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape15(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbm;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape16 : GroupShape2 {
    public PointPairShape16() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape16(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape16(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape16(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbn;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape17 : GroupShape2 {
    public PointPairShape17() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape17(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape17(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape17(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kbo;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape18 : GroupShape2 {
    public PointPairShape18() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape18(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape18(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape18(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcl;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape19 : GroupShape2 {
    public PointPairShape19() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape19(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape19(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape19(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kff;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape20 : GroupShape2 {
    public PointPairShape20() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape20(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape20(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape20(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kfg;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape21 : GroupShape2 {
    public PointPairShape21() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape21(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape21(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape21(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kfh;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape22 : GroupShape2 {
    public PointPairShape22() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape22(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape22(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape22(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kfi;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape23 : GroupShape2 {
    public PointPairShape23() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape23(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape23(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape23(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzq;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape24 : GroupShape2 {
    public PointPairShape24() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape24(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape24(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape24(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzr;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape25 : GroupShape2 {
    public PointPairShape25() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape25(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape25(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape25(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzs;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape26 : GroupShape2 {
    public PointPairShape26() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape26(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape26(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape26(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzt;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape27 : GroupShape2 {
    public PointPairShape27() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape27(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape27(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape27(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzu;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape28 : GroupShape2 {
    public PointPairShape28() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape28(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape28(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape28(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzv;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape29 : GroupShape2 {
    public PointPairShape29() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape29(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape29(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape29(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzw;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape30 : GroupShape2 {
    public PointPairShape30() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape30(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape30(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape30(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzx;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape31 : GroupShape2 {
    public PointPairShape31() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape31(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape31(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape31(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.jzy;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape32 : GroupShape2 {
    public PointPairShape32() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape32(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape32(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape32(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcz;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape33 : GroupShape2 {
    public PointPairShape33() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape33(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape33(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape33(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kfe;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape34 : GroupShape2 {
    public PointPairShape34() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape34(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape34(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape34(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kco;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape35 : GroupShape2 {
    public PointPairShape35() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape35(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape35(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape35(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcp;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape36 : GroupShape2 {
    public PointPairShape36() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape36(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape36(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape36(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcq;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape37 : GroupShape2 {
    public PointPairShape37() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape37(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape37(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape37(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcr;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape38 : GroupShape2 {
    public PointPairShape38() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape38(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape38(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape38(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcs;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape39 : GroupShape2 {
    public PointPairShape39() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape39(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape39(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape39(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kct;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape40 : GroupShape2 {
    public PointPairShape40() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape40(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape40(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape40(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcu;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape41 : GroupShape2 {
    public PointPairShape41() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape41(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape41(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape41(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcv;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape42 : GroupShape2 {
    public PointPairShape42() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape42(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape42(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape42(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcw;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape43 : GroupShape2 {
    public PointPairShape43() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape43(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape43(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape43(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcx;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape44 : GroupShape2 {
    public PointPairShape44() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape44(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape44(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape44(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kcy;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape45 : GroupShape2 {
    public PointPairShape45() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape45(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape45(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape45(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kda;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape46 : GroupShape2 {
    public PointPairShape46() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape46(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape46(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape46(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kdb;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape47 : GroupShape2 {
    public PointPairShape47() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape47(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape47(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape47(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kdc;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape48 : GroupShape2 {
    public PointPairShape48() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape48(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape48(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape48(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kdd;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
internal class PointPairShape49 : GroupShape2 {
    public PointPairShape49() : this((Canvas2)null, 0, 0, -1, -1) {
    }
    public PointPairShape49(System.Drawing.Point p1, System.Drawing.Point p2) : this((Canvas2)null, p1.X, p1.Y, p2.X, p2.Y) {
    }
    public PointPairShape49(int X1, int Y1, int X2, int Y2) : this((Canvas2)null, X1, Y1, X2, Y2) {
    }
    public PointPairShape49(Canvas2 drawingLayer, int X1, int Y1, int X2, int Y2) : base(drawingLayer) {
        this.StartPoint = new System.Drawing.Point(X1, Y1);
        this.EndPoint = new System.Drawing.Point(X2, Y2);
    }
    internal override ShapeKind Kind {
        get {
            return ShapeKind.kde;
        }
    }
    internal override ShapeCategory Category {
        get {
            return ShapeCategory.fp;
        }
    }
}
