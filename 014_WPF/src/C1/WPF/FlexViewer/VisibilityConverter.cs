// The toolbars' VisibilityConverter is the one that builds in 019 (C1.WPF.Olap.VisibilityConverter).
global using VisibilityConverter = C1.WPF.Olap.VisibilityConverter;
