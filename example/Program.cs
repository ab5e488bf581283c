using System;
using System.Drawing;
using BitmapDetector2;

class Program
{
    //Example.exe <picture> <small picture> [tol]: prints where the small picture sits.
    static void Main(string[] args)
    {
        Bitmap source = new Bitmap(args[0]);
        Bitmap small = new Bitmap(args[1]);
        int tol = args.Length > 2 ? int.Parse(args[2]) : 0;
        Console.WriteLine(Search_Image.search(ref source, ref small, ref tol));
    }
}
