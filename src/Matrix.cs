// A small dense matrix of doubles: UltraTransformation fills an 8x8 system and solves it for the
// homography of the four corner points.
public class Matrix
{
    readonly double[,] cells;

    public Matrix(int rows, int cols)
    {
        cells = new double[rows, cols];
    }

    public double this[int row, int col]
    {
        get { return cells[row, col]; }
        set { cells[row, col] = value; }
    }

    // Solves this * X = b (this square) by Gaussian elimination with partial pivoting.
    public Matrix SolveWith(Matrix b)
    {
        int n = cells.GetLength(0), m = b.cells.GetLength(1);
        double[,] a = (double[,])cells.Clone();
        double[,] x = (double[,])b.cells.Clone();
        for (int col = 0; col < n; col++)
        {
            int pivot = col;
            for (int r = col + 1; r < n; r++)
            {
                if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
                {
                    pivot = r;
                }
            }
            if (System.Math.Abs(a[pivot, col]) < 1e-12)
            {
                throw new System.InvalidOperationException("singular matrix");
            }
            if (pivot != col)
            {
                Swap(a, pivot, col);
                Swap(x, pivot, col);
            }
            for (int r = col + 1; r < n; r++)
            {
                double f = a[r, col] / a[col, col];
                if (f == 0)
                {
                    continue;
                }
                for (int c = col; c < n; c++)
                {
                    a[r, c] -= f * a[col, c];
                }
                for (int c = 0; c < m; c++)
                {
                    x[r, c] -= f * x[col, c];
                }
            }
        }
        Matrix result = new Matrix(n, m);
        for (int r = n - 1; r >= 0; r--)
        {
            for (int c = 0; c < m; c++)
            {
                double sum = x[r, c];
                for (int k = r + 1; k < n; k++)
                {
                    sum -= a[r, k] * result.cells[k, c];
                }
                result.cells[r, c] = sum / a[r, r];
            }
        }
        return result;
    }

    static void Swap(double[,] a, int r1, int r2)
    {
        for (int c = 0; c < a.GetLength(1); c++)
        {
            double t = a[r1, c];
            a[r1, c] = a[r2, c];
            a[r2, c] = t;
        }
    }
}
