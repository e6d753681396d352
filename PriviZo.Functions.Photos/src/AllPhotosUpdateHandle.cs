namespace PriviZo.Functions.Photos
{
    public delegate void AllPhotosUpdateHandle();
}
